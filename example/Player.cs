using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace Example
{
    // Plays as a person would, through the input the host sets: a press, and a pull back with the mouse.
    public static class Player
    {
        public static void Press(ButtonControl button)
        {
            button.SetValue(1f);
            Engine.Step();
            button.SetValue(0f);
        }

        // Presses in the middle of the screen, pulls back by the given offset, then releases.
        public static void PullBack(Vector2 pullBack)
        {
            var middle = new Vector2(960f, 540f);
            Mouse.current.position.SetValue(middle);
            Mouse.current.leftButton.SetValue(1f);
            Engine.Run(0.5f);
            Mouse.current.position.SetValue(middle + pullBack);
            Engine.Run(0.5f);
            Mouse.current.leftButton.SetValue(0f);
        }
    }
}
