/*
 * Adapts a Unity UI Button to UI_InputElement: selection toggles the selectedMark object, and
 * enter invokes the button's onClick listeners directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InputElement_Button : UI_InputElement
{
    [SerializeField] public Button button;
    [SerializeField] public GameObject selectedMark;

    public override void MarkSelected(bool value)
    {
        selectedMark?.SetActive(value);
    }

    public override void OnClickEnter()
    {
        button.onClick.Invoke();
    }
}
