/*
 * Decides whether its object should be active from one flag on
 * InspectableObjectManager.ActiveInfo, chosen by Condition and inverted when ActiveWhenTrue is
 * false.
 */
using UnityEngine;

public class ActiveOnActiveInfoCondition : MonoBehaviour
{
    public enum ActiveInfoCondition
    {
        CanAffordNextLevel,
        HasNextLevel,
    }

    public ActiveInfoCondition Condition;

    public bool ActiveWhenTrue = true;

    public bool ShouldBeActive()
    {
        bool value = GetConditionValue(Condition);

        return ActiveWhenTrue ? value : !value;
    }

    private bool GetConditionValue(ActiveInfoCondition condition)
    {
        switch(condition)
        {
            case ActiveInfoCondition.CanAffordNextLevel:
                return InspectableObjectManager.ActiveInfo.bCanAffordNextItem;
            case ActiveInfoCondition.HasNextLevel:
                return InspectableObjectManager.ActiveInfo.bHasNextLevel;
        }

        // An unrecognised condition reads as false, which ActiveWhenTrue set to false turns into
        // true.
        return false;
    }
}
