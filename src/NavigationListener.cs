/*
 * Listener told when navigation stops, along with the target object.
 */
using UnityEngine;

public interface NavigationListener
{
    void OnNavigationStop(GameObject target);
}
