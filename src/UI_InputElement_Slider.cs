/*
 * Lets left and right input step a Unity UI Slider by inputStep, kept within the slider's range.
 * Enter does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InputElement_Slider : UI_InputElement
{
    public Slider slider;
    public float inputStep = 0.1f;
    public GameObject selectedMark;

    public override void MarkSelected(bool value)
    {
        selectedMark?.SetActive(value);
    }

    public override void OnClickRight()
    {
        // For example, with step 0.1, value 0.95 and max 1, the result is 1.
        slider.value = Mathf.Clamp(slider.value + inputStep, slider.minValue, slider.maxValue);
    }

    public override void OnClickLeft()
    {
        slider.value = Mathf.Clamp(slider.value - inputStep, slider.minValue, slider.maxValue);
    }

    public override void OnClickEnter()
    {
        
    }
}
