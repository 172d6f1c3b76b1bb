/*
 * Tracks, for each open UI panel, whether keyboard, mouse or controller drives navigation, and
 * keeps the EventSystem selection in line with it. In mouse mode the selection is stored and
 * cleared; otherwise it is restored to the remembered button or to startButton. OnEnable
 * subscribes to device, keyboard-select and mouse-move events and registers the panel with
 * InGameGui; OnDisable undoes both. PausedFocus stores the selection and drops focus, OnReFocus
 * restores it, and the mouseMoved flag is static, shared by every panel.
 */
using System.Collections;
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class UIPanelNavigation : MonoBehaviour
{
    [SerializeField] GameObject startButton;
    GameObject selectedButton;
    public bool isPanelInFocus = false;

    private static bool mouseMoved;

    private InputNavigationType currentNavigationType;

    void OnEnable()
    {
        GameManager.OnInputDeviceChange += OnControllerPlug;
        InGameGui.OnUISelect += OnUiSelectedWithKeyboard;
        InGameGui.OnMouseMovedChanged += OnMouseMovedChange;
        // InGameGui.instance is used here without a null check, so it must exist before any panel
        // is enabled; OnDisable, by contrast, checks it.
        InGameGui.instance.OnNewPanelOpend(this);
        isPanelInFocus = true;

        // Without a startButton the navigation type is not redetected and keeps its previous
        // value, which is Keyboard on the first enable.
        if (startButton == null)
        {
            return;
        }

        // An active controller takes priority, then a moved mouse, else the keyboard; only
        // non-mouse modes get an initial selection.
        if (GameManager.IsControllerInUse) //if ControllerInUse
        {
            currentNavigationType = InputNavigationType.Controller;
        }
        else if (InGameGui.instance.MouseMoved)
        {
            currentNavigationType = InputNavigationType.Mouse;
        }
        else
        {
            currentNavigationType = InputNavigationType.Keyboard;
        }

        if (currentNavigationType != InputNavigationType.Mouse)
        {
            StartCoroutine(VisualFix(startButton));
        }
    }

    /// <summary>
    /// Any keyboard UI navigation ends in keyboard mode. Only leaving mouse mode while focused
    /// reselects, because mouse mode had cleared the selection.
    /// </summary>
    private void OnUiSelectedWithKeyboard()
    {
        if (currentNavigationType == InputNavigationType.Mouse)
        {
            currentNavigationType = InputNavigationType.Keyboard;
            //Keyboard Used To Navigate
            if (isPanelInFocus)
            {
                // update current navigation method of this panel to be with keyboard & refocus to the panel
                OnReFocus();
            }
        }

        //When keyboard is used, set navigation type
        currentNavigationType = InputNavigationType.Keyboard;
    }

    /// <summary>
    /// When focused, plugging in a controller reselects only if the panel was in mouse mode.
    /// Unplugging switches to mouse mode, storing then clearing the selection, if the mouse has
    /// moved, and to keyboard otherwise. When not focused, only the mode changes, and the selection
    /// waits for a refocus.
    /// </summary>
    private void OnControllerPlug(bool controllerPlugged)
    {
        if (isPanelInFocus)
        {
            if (controllerPlugged)
            {
                if (currentNavigationType == InputNavigationType.Mouse)
                {
                    currentNavigationType = InputNavigationType.Controller;
                    OnReFocus();
                }
            } //controller unplugged
            else
            {
                if (mouseMoved)
                {
                    currentNavigationType = InputNavigationType.Mouse;
                    StoreCurrentButton();
                    EventSystem.current.SetSelectedGameObject(null);
                }
                else
                {
                    currentNavigationType = InputNavigationType.Keyboard;
                }
            }
        }
        else
        {
            if (controllerPlugged)
            {
                currentNavigationType = InputNavigationType.Controller;
            }
            else if (mouseMoved)
            {
                currentNavigationType = InputNavigationType.Mouse;
            }
            else
            {
                currentNavigationType = InputNavigationType.Keyboard;
            }
        }
    }

    public void ForceFocus(GameObject focusObject)
    {
        if (currentNavigationType != InputNavigationType.Mouse)
        {
            StartCoroutine(VisualFix(focusObject));
        }
        // Stored even in mouse mode, so a later OnReFocus or CheckSelected returns to this object.
        selectedButton = focusObject;
    }

    void OnDisable()
    {
        isPanelInFocus = false;
        GameManager.OnInputDeviceChange -= OnControllerPlug;
        InGameGui.OnUISelect -= OnUiSelectedWithKeyboard;
        InGameGui.OnMouseMovedChanged -= OnMouseMovedChange;
        if (InGameGui.instance != null)
        {
            InGameGui.instance.OnPanelClosed(this);
        }

        // Cleared so that the next OnReFocus after the panel reopens falls back to startButton.
        selectedButton = null;
    }

    /// <summary>
    /// Clears the selection and waits one frame before selecting, so the object gets a fresh select
    /// event even if it was already selected.
    /// </summary>
    private IEnumerator VisualFix(GameObject focusObject)
    {
        EventSystem.current.SetSelectedGameObject(null);
        yield return null;
        EventSystem.current.SetSelectedGameObject(focusObject);
    }

    //re focus on the option that was selected before loosing focus
    public void OnReFocus()
    {
        isPanelInFocus = true;
        if (currentNavigationType != InputNavigationType.Mouse)
        {
            if (selectedButton != null)
            {
                // Clearing first forces the EventSystem to send select events again, since
                // selecting the object that is already selected does nothing.
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(selectedButton);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(startButton);
            }
        }
    }

    public void StoreCurrentButton()
    {
        selectedButton = EventSystem.current.currentSelectedGameObject;
    }

    public void PausedFocus()
    {
        isPanelInFocus = false;
        StoreCurrentButton();
    }

    /// <summary>
    /// Acts only when nothing is selected and the panel is not in mouse mode: it restores the
    /// remembered button, or startButton when there is none, and records it.
    /// </summary>
    public void CheckSelected()
    {
        if (currentNavigationType != InputNavigationType.Mouse)
        {
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                if (selectedButton == null)
                {
                    EventSystem.current.SetSelectedGameObject(startButton);
                    StoreCurrentButton();
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(selectedButton);
                    StoreCurrentButton();
                }
            }
        }
    }

    /// <summary>
    /// Called on controller input, so a press with nothing selected brings the selection back.
    /// </summary>
    public void ControllerInput()
    {
        currentNavigationType = InputNavigationType.Controller;
        CheckSelected();
    }

    /// <summary>
    /// A true value switches to mouse mode. Coming from keyboard while focused, the selection is
    /// stored and cleared; coming from controller, the selection is left as is. A false value only
    /// updates the static flag.
    /// </summary>
    public void OnMouseMovedChange(bool mouseMoved)
    {
        UIPanelNavigation.mouseMoved = mouseMoved;
        if (mouseMoved)
        {
            if (currentNavigationType == InputNavigationType.Keyboard)
            {
                currentNavigationType = InputNavigationType.Mouse;
                if (isPanelInFocus)
                {
                    StoreCurrentButton();
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
            else
            {
                currentNavigationType = InputNavigationType.Mouse;
            }
        }
    }

    public enum NavigationDirection
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    private enum InputNavigationType
    {
        Keyboard,
        Mouse,
        Controller,
    }

    /// <summary>
    /// Affects only later fallbacks in OnEnable, OnReFocus and CheckSelected; the current selection
    /// is unchanged.
    /// </summary>
    public void ChangeStartButton(GameObject button)
    {
        startButton = button;
    }
}
