// Replacement for NGUI's UISlider (2.x): a value from 0 to 1, dragged while pressed; a change is told as NGUI tells it.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    /// <summary>On a change, functionName is sent to eventReceiver with the new value, and onValueChange is called.</summary>
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public OnValueChange onValueChange;

    [SerializeField] float rawValue = 1f;
    bool mPressed;

    public float sliderValue
    {
        get { return rawValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (val == rawValue)
            {
                return;
            }
            rawValue = val;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                eventReceiver.SendMessage(functionName, val, SendMessageOptions.DontRequireReceiver);
            }
            if (onValueChange != null)
            {
                onValueChange(val);
            }
        }
    }

    /// <summary>Held down by a touch.</summary>
    public bool IsDragging { get { return mPressed; } }

    void OnPress(bool isPressed) { mPressed = isPressed; }
}
