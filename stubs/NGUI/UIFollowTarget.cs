// Replacement for NGUI's UIFollowTarget: keeps an interface object over a 3D object's place on the screen.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
}
