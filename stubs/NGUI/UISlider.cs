// Replacement for NGUI's UISlider (2.x): a value from 0 to 1, dragged while pressed.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    [SerializeField] float rawValue = 1f;
    bool mPressed;

    public float sliderValue { get { return rawValue; } set { rawValue = Mathf.Clamp01(value); } }
    public bool IsDragging { get { return mPressed; } }

    void OnPress(bool isPressed) { mPressed = isPressed; }
}
