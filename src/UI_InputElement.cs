/*
 * Base for navigable menu items. Subclasses override the selection mark and the left, right and
 * enter handlers, while Focused and Unfocused keep the focus flag and the mark in step.
 */
using UnityEngine;

public class UI_InputElement : MonoBehaviour
{
    bool focused;
    protected bool isFocused => focused;

    public virtual void MarkSelected(bool value)
    {

    }

    public virtual void OnClickRight()
    {

    }

    public virtual void OnClickLeft()
    {

    }

    public virtual void OnClickEnter()
    {

    }

    public void Focused()
    {
        focused = true;
        MarkSelected(true);
    }

    public void Unfocused()
    {
        // OnUnfocused runs only when focus is actually lost, not on repeated Unfocused calls.
        if(focused)
        {
            OnUnfocused();
        }
        MarkSelected(false);
        focused = false;
    }

    public virtual void OnFocused()
    {

    }

    public virtual void OnUnfocused()
    {

    }
}
