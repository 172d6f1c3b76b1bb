using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        // The QuarantineInputManager beside the PlatformInputManager, and the player's "UI" actions that it turns on.
        static partial void AddMenuInput(PlatformInputManager platform)
        {
            var menuInput = Add<QuarantineInputManager>(platform.gameObject);
            var player = (GameObject)Get(menuInput, "playerInputManagerDefault");
            player.SetActive(false);
            var input = player.AddComponent<PlayerInput>();
            input.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            input.defaultActionMap = "UI";
            BindMenu(input.actions.AddActionMap("UI"), menuInput.Confirm, menuInput.Select, menuInput.SecondarySelect, menuInput.Cancel);
        }

        // A "UI" map as the menus read it: Confirm, Select, SecondarySelect (the shoulders, Page Up and Page Down) and Cancel,
        // on the keyboard and the gamepad.
        private static void BindMenu(InputActionMap ui, Action<InputAction.CallbackContext> confirm, Action<InputAction.CallbackContext> select,
            Action<InputAction.CallbackContext> secondarySelect, Action<InputAction.CallbackContext> cancel)
        {
            Bind(ui, "Confirm", InputActionType.Button, confirm, "<Keyboard>/enter", "<Gamepad>/buttonSouth");
            Arrows(Bind(ui, "Select", InputActionType.Value, select, "<Gamepad>/leftStick", "<Gamepad>/dpad"));
            Axis(Bind(ui, "SecondarySelect", InputActionType.Value, secondarySelect), "<Gamepad>/leftShoulder", "<Gamepad>/rightShoulder", "<Keyboard>/pageUp", "<Keyboard>/pageDown");
            Bind(ui, "Cancel", InputActionType.Button, cancel, "<Keyboard>/escape", "<Gamepad>/buttonEast");
        }

        // 1D axes made of pairs of buttons: negative, positive.
        private static void Axis(InputAction action, params string[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                action.AddCompositeBinding("1DAxis").With("Negative", pairs[i]).With("Positive", pairs[i + 1]);
        }

        // The menus' controls lead to each other as the scene sets them (the code changes some links), and each panel that takes
        // the focus has its own UIPanelNavigation that starts on one of its controls; the gamepad's button image shows beside the prompts.
        static partial void AddMenuControls(InGameGui gui)
        {
            var modes = (ChooseGameModePanel)Get(gui, "chooseGameModePanel");
            var story = modes.transform.Find("StoryMode").GetComponent<Button>();
            StartAt(Add<UIPanelNavigation>(modes.gameObject), story);
            Chain(false, story, modes.transform.Find("ChallengeMode").GetComponent<Button>(), (Button)Get(modes, "ironModeButton"));
            var buttons = (TweenFadeButtons[])Get(Get(gui, "menuButtons"), "buttons");
            Chain(false, buttons.Select(b => b.GetButton()).ToArray());
            var exitPanel = (ExitPanel)Get(gui, "exitPanel");
            var exits = new[] { "ToTitle", "Quit", "Cancel" }.Select(name => exitPanel.transform.Find(name).GetComponent<Button>()).ToArray();
            StartAt(Add<UIPanelNavigation>(exitPanel.gameObject), exits[0]);
            Chain(false, exits);

            // The level scroll: the arrows lead back to the Play/Reset button, and the left one to the pause menu; the skip button back to Play.
            var scroll = (FullScreenLevelScroll)Get(gui, "fullScreenScroll");
            var start = (Button)Get(scroll, "startResetLevelButton");
            Set(scroll, "uiPanelNavigation", StartAt(Add<UIPanelNavigation>(scroll.gameObject), start));
            var left = ((ScrollButton)Get(scroll, "leftScrollButton")).GetButton();
            left.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = buttons[0].GetButton() };
            Chain(true, start, (Button)Get(scroll, "skipLevelButton"));
            Chain(true, left, start, ((ScrollButton)Get(scroll, "rightScrollButton")).GetButton());
            // The level end screen is a row: reset, next, wiki.
            var levelEnd = (LevelEndScreen)Get(gui, "levelEndScreen");
            Chain(true, (Button)Get(levelEnd, "resetLevelButton"), (Button)Get(levelEnd, "nextLevelButton"), (Button)Get(levelEnd, "wikiButton"));
            var skip = gui.confirmationMenuSkipSwitch;
            var answers = new[] { (Button)Get(skip, "confirmButton"), (Button)Get(skip, "cancelButton") };
            StartAt(Add<UIPanelNavigation>(skip.gameObject), answers[0]);
            Chain(true, answers);

            // The settings' UIPanelNavigation sits on the panel's object ahead of the panel, as the scene orders them, so that it
            // takes the focus before the panel's OnEnable moves it to the page's first control. The settings start on the language
            // tab, which the code leads down to the languages; the options page is a column of the sliders and the radio above a
            // row of toggles and reset (each up to the last slider), the graphics page a column.
            var settings = (SettingsPanel)Get(gui, "settingsPanel");
            UnityEngine.Object.DestroyImmediate(((Component)Get(settings, "uiPanelNavigation")).gameObject);
            var navigation = settings.gameObject.AddComponent<UIPanelNavigation>();
            var components = (List<Component>)typeof(GameObject).GetField("components", Fields).GetValue(settings.gameObject);
            components.Remove(navigation);
            components.Insert(components.IndexOf(settings), navigation);
            var pages = (List<ScrollListElement>)Get(settings, "settingsElements");
            var tab = (Button)Get(pages[0], "languageTab");
            tab.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            pages[0].firstToFocus = tab.gameObject;
            // The language prefab holds its Button on its own object, the one the code focuses.
            var language = (LanguageButton)Get(pages[0], "prefabButton");
            UnityEngine.Object.DestroyImmediate(language.button.gameObject);
            language.button = language.gameObject.AddComponent<Button>();
            Set(settings, "uiPanelNavigation", StartAt(navigation, tab));
            Selectable Slider(string scale) => (Slider)Get(Get(pages[1], scale), "slider");
            var sensitivity = Slider("sensitivityScale");
            Chain(false, Slider("soundScale"), Slider("radioScale"), ((Component)Get(pages[1], "radioButton")).GetComponent<Button>(), sensitivity);
            var row = ((GridLayoutGroup)Get(settings, "optionsGridLayout")).GetComponentsInChildren<Button>(true);
            Chain(true, row);
            Chain(false, sensitivity, row[0]);
            foreach (var toggle in row)
            {
                var up = toggle.navigation;
                up.selectOnUp = sensitivity;
                toggle.navigation = up;
            }
            Chain(false, pages[2].GetComponentsInChildren<Button>(true));
            var reset = (ResetPanel)Get(gui, "resetPanel");
            var confirm = reset.transform.Find("Confirm").GetComponent<Button>();
            StartAt(Add<UIPanelNavigation>(reset.gameObject), confirm);
            Chain(false, ((Component)Get(reset, "enableTutorialButton")).GetComponent<Button>(), confirm);
            Chain(true, confirm, reset.transform.Find("Back").GetComponent<Button>());
            var profile = (ProfilePanel)Get(gui, "profilePanel");
            StartAt((UIPanelNavigation)Get(profile, "uiPanelNavigation"), (Button)Get(profile, "exitButt"));

            Build<PlatformDependentImage>("GamepadButtonImage", image =>
            {
                image.versionDefault = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), Vector2.zero);
                image.versionXbox = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), Vector2.zero);
                image.versionPS4 = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), Vector2.zero);
            }, gui.transform);
        }

        // A panel's UIPanelNavigation starts on one of its controls, in place of the empty object wired for it.
        private static UIPanelNavigation StartAt(UIPanelNavigation navigation, Selectable start)
        {
            UnityEngine.Object.DestroyImmediate((GameObject)Get(navigation, "startButton"));
            Set(navigation, "startButton", start.gameObject);
            return navigation;
        }

        // Explicit navigation between neighbours, both ways: down a column (or right along a row) from each to the next.
        private static void Chain(bool row, params Selectable[] controls)
        {
            for (int i = 1; i < controls.Length; i++)
            {
                Navigation first = controls[i - 1].navigation, next = controls[i].navigation;
                first.mode = next.mode = Navigation.Mode.Explicit;
                if (row)
                {
                    first.selectOnRight = controls[i];
                    next.selectOnLeft = controls[i - 1];
                }
                else
                {
                    first.selectOnDown = controls[i];
                    next.selectOnUp = controls[i - 1];
                }
                controls[i - 1].navigation = first;
                controls[i].navigation = next;
            }
        }
    }
}
