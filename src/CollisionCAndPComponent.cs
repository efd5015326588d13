/*
 * Base for components that save and restore their state as JSON.
 */
using SimpleJSON;
using UnityEngine;

public abstract class CollisionCAndPComponent : MonoBehaviour
{
    public abstract JSONNode Serialize();

    public abstract void DeSerialize(JSONNode node);

}
