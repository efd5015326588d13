// Stand-in for the controller asset's condition kinds (UnityEditor.Animations.AnimatorConditionMode); If serves bools and triggers.
namespace UnityEngine
{
    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7,
    }
}
