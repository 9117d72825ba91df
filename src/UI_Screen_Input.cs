/*
 * Adds keyboard, gamepad and mouse navigation to a screen. Show collects the UI_InputElement
 * children and focuses DefaultSelectedElement. While the input mode is "ui", Update moves focus up
 * and down with wraparound, sends left and right to the focused element, lets mouse movement move
 * focus to the hovered element, sends Apply to OnClickEnter, and hides the screen on Exit. Start
 * looks up the input actions before calling the OnStart hook, so subclasses can use or replace
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;


public class UI_Screen_Input : UI_Screen_Base
{
    public int DefaultSelectedElement;
    private int currentElement;
    private List<UI_InputElement> elements = new List<UI_InputElement>();
    /// <summary>
    /// Update ignores all input for this many seconds: 1 after start, 0.2 after each Show. This
    /// keeps the press that opened the screen from acting on it.
    /// </summary>
    private float inputDelay = 1f;
    protected InputAction exitAction;
    protected InputAction moveAction;
    protected InputAction applyAction;
    protected bool exitPressed;
    private bool clickPressed;
    private Vector2 lastMoveValue = Vector2.zero;
    private Vector2 lastMousePos = Vector2.zero;

    void Start()
    {
        exitAction = InputSystem.actions.FindAction("Exit");
        moveAction = InputSystem.actions.FindAction("Move");
        applyAction = InputSystem.actions.FindAction("Apply");
        OnStart();
    }

    public virtual void OnStart()
    {
        
    }

    void Update()
    {
        if (LevelManager.currentInput != "ui")
        {
            return;
        }

        if (inputDelay > 0f)
        {
            inputDelay -= Time.deltaTime;
            return;
        }

        // A null exitAction turns Exit off. This class never clears exitPressed, so Exit hides the
        // screen only once until a subclass resets the flag.
        if (exitAction != null)
        {
            if (exitAction.IsPressed() == true)
            {
                if (exitPressed == false)
                {
                    exitPressed = true;
                    Hide();
                    return;
                }
            }
        }

        Vector2 moveValue = moveAction.ReadValue<Vector2>();
        // Acts only when the move input goes from neutral to non-zero, so holding a direction
        // moves one step.
        if ((moveValue != Vector2.zero) && (lastMoveValue == Vector2.zero))
        {
            // Vertical input wins over horizontal when both are non-zero.
            if (moveValue.y != 0f)
            {
                // Up moves to the previous element and wraps. With 4 elements, going up from index
                // 0 reaches 3.
                if (moveValue.y > 0f)
                {
                    elements[currentElement].Unfocused();
                    currentElement--;
                    if (currentElement < 0)
                    {
                        currentElement = elements.Count - 1;
                    }
                    elements[currentElement].Focused();
                    AudioManager2.PlayClick();
                }
                else
                {
                    elements[currentElement].Unfocused();
                    currentElement++;
                    if (currentElement >= elements.Count)
                    {
                        currentElement = 0;
                    }
                    elements[currentElement].Focused();
                    AudioManager2.PlayClick();
                }
                lastMoveValue = moveValue;
                return;
            }
            else if (moveValue.x != 0f)
            {
                if (moveValue.x > 0f)
                {
                    elements[currentElement].OnClickRight();
                    AudioManager2.PlayClick();
                }
                else
                {
                    elements[currentElement].OnClickLeft();
                    AudioManager2.PlayClick();
                }
                lastMoveValue = moveValue;
                return;
            }
            else
            {
                lastMoveValue = moveValue;
            }
        }
        else
        {
            // Focus follows the mouse only when the pointer has moved, so a still pointer does not
            // override keyboard focus.
            lastMoveValue = moveValue;
            Vector2 mousePos = Mouse.current.position.ReadValue();
            if (mousePos != lastMousePos)
            {
                for (int i = 0; i < elements.Count; i++)
                {
                    // The first element in list order under the pointer gets focus.
                    if (AdditionalExtension.PointInRect(mousePos, elements[i].transform as RectTransform))
                    {
                        elements[currentElement].Unfocused();
                        currentElement = i;
                        elements[currentElement].Focused();
                        break;
                    }
                }
            }
            lastMousePos = mousePos;
        }

        // Apply is edge-triggered, so holding it calls OnClickEnter once.
        if (applyAction.IsPressed() == true)
        {
            if (clickPressed == false)
            {
                clickPressed = true;
                elements[currentElement].OnClickEnter();
            }
        }
        else
        {
            if (clickPressed == true)
            {
                clickPressed = false;
            }
        }
    }

    public override void Show(bool clickSound = false)
    {
        base.Show(clickSound);
        elements.Clear();
        // The list is rebuilt on every Show, in hierarchy order. GetComponentsInChildren without
        // includeInactive skips inactive children.
        elements = GetComponentsInChildren<UI_InputElement>().ToList();
        // DefaultSelectedElement must be a valid index into this list.
        currentElement = DefaultSelectedElement;
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].Unfocused();
        }
        elements[currentElement].Focused();
        gameObject.SetActive(true);
        inputDelay = 0.2f;
    }

    public override void Hide(bool clickSound = false)
    {
        base.Hide(clickSound);
    }
}
