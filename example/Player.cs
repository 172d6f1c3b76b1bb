using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace Example
{
    // Plays as a person would, through the input the host sets: a press, a click on a control, a drag, and a pull back with the mouse.
    public static class Player
    {
        public static void Press(ButtonControl button)
        {
            button.SetValue(1f);
            Engine.Step();
            button.SetValue(0f);
        }

        // Clicks a control with the pointer as the EventSystem passes it on: pointer down, held for a while, pointer up, then
        // the Button's onClick where the button is live.
        public static void Click(GameObject control, float hold = 0.1f)
        {
            var data = new PointerEventData(EventSystem.current);
            foreach (var handler in control.GetComponents<IPointerDownHandler>())
                handler.OnPointerDown(data);
            Engine.Run(hold);
            foreach (var handler in control.GetComponents<IPointerUpHandler>())
                handler.OnPointerUp(data);
            var button = control.GetComponent<UnityEngine.UI.Button>();
            if (button != null && button.interactable && control.activeInHierarchy)
                button.onClick.Invoke();
        }

        // Presses in the middle of the screen and pulls back by the given offset, holding the button.
        public static void Aim(Vector2 pullBack)
        {
            var middle = new Vector2(960f, 540f);
            Mouse.current.position.SetValue(middle);
            Mouse.current.leftButton.SetValue(1f);
            Engine.Run(0.5f);
            Mouse.current.position.SetValue(middle + pullBack);
            Engine.Run(0.5f);
        }

        // Drags the mouse with its left button held from one point to another over six frames, then releases.
        public static void Drag(Vector2 from, Vector2 to)
        {
            Mouse.current.position.SetValue(from);
            Mouse.current.leftButton.SetValue(1f);
            Engine.Step();
            for (int i = 1; i <= 6; i++)
            {
                Mouse.current.position.SetValue(Vector2.Lerp(from, to, i / 6f));
                Engine.Step();
            }
            Mouse.current.leftButton.SetValue(0f);
            Engine.Step();
        }

        // Aims by the given pull back, then releases.
        public static void PullBack(Vector2 pullBack)
        {
            Aim(pullBack);
            Mouse.current.leftButton.SetValue(0f);
        }
    }
}
