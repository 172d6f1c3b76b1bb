using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        // The QuarantineInputManager beside the PlatformInputManager, and the player's "UI" actions that it turns on: Confirm,
        // Select and Cancel on the keyboard and the gamepad.
        static partial void AddMenuInput(PlatformInputManager platform)
        {
            var menuInput = Add<QuarantineInputManager>(platform.gameObject);
            var player = (GameObject)Get(menuInput, "playerInputManagerDefault");
            player.SetActive(false);
            var input = player.AddComponent<PlayerInput>();
            input.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            input.defaultActionMap = "UI";
            var ui = input.actions.AddActionMap("UI");
            Bind(ui, "Confirm", InputActionType.Button, menuInput.Confirm, "<Keyboard>/enter", "<Gamepad>/buttonSouth");
            Arrows(Bind(ui, "Select", InputActionType.Value, menuInput.Select, "<Gamepad>/leftStick", "<Gamepad>/dpad"));
            Bind(ui, "Cancel", InputActionType.Button, menuInput.Cancel, "<Keyboard>/escape", "<Gamepad>/buttonEast");
        }

        // The menus' buttons lead to each other as the scene sets them: the game modes, and the pause menu's column (whose
        // code changes some links); the gamepad's button image shows beside the prompts.
        static partial void AddMenuControls(InGameGui gui)
        {
            var modes = (ChooseGameModePanel)Get(gui, "chooseGameModePanel");
            var story = modes.transform.Find("StoryMode").GetComponent<Button>();
            var challenge = modes.transform.Find("ChallengeMode").GetComponent<Button>();
            Set(Add<UIPanelNavigation>(modes.gameObject), "startButton", story.gameObject);
            Link(story, challenge);
            var buttons = (TweenFadeButtons[])Get(Get(gui, "menuButtons"), "buttons");
            for (int i = 1; i < buttons.Length; i++)
                Link(buttons[i - 1].GetButton(), buttons[i].GetButton());
            Build<PlatformDependentImage>("GamepadButtonImage", image =>
            {
                image.versionDefault = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), Vector2.zero);
                image.versionXbox = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), Vector2.zero);
                image.versionPS4 = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), Vector2.zero);
            }, gui.transform);
        }

        // Explicit navigation: down from the upper button, up from the lower one.
        private static void Link(Button upper, Button lower)
        {
            upper.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = upper.navigation.selectOnUp, selectOnDown = lower };
            lower.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = upper };
        }
    }
}
