/*
 * Drives the game's menus and play with a virtual gamepad and the keyboard, then checks the
 * resulting UI selection, game state and scene. Each test asserts on the name of the selected
 * object in the current EventSystem and on members read by name through Field. Tests wait with
 * Engine.RunUntil, which must return true within its time limit, and most of them end by checking
 * that Engine.Exceptions is empty. The level count is a handler on SceneController.LevelIntro that
 * adds one for each intro event raised with false. The setup helpers must run before any menu
 * presses, in this order: start, subscribe, then press.
 */
using Example;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class InputTests : GameTest
    {
        /// <summary>
        /// Name of the object selected in the current EventSystem, or null when nothing is
        /// selected, so comparing it with a string is false rather than throwing.
        /// </summary>
        private static string Selected => EventSystem.current.currentSelectedGameObject?.name;

        /// <summary>
        /// Reads zuckoState from the ZuckoController in the scene and turns it into text; the aim
        /// test compares it with "IDLE" after the shot is cancelled.
        /// </summary>
        private static string GolferState => Field<object>(Object.FindObjectOfType<ZuckoController>(), "zuckoState").ToString();

        /// <summary>
        /// Counts LevelIntro events raised with false since StartAndCountLevels; waits such as
        /// levelsStarted == 2 mean a second level has begun.
        /// </summary>
        private int levelsStarted;

        // Starts the game, and counts the level intros that end from then on.
        private void StartAndCountLevels()
        {
            StartToTitle();
            // An event raised with intro true adds 0 and one raised with false adds 1. The handler
            // stays on the static event, so this must run once per test; a second call would count
            // each level twice.
            SceneController.LevelIntro += intro => levelsStarted += intro ? 0 : 1;
        }

        // Starts the game (with the first holes played, if asked) and plays the first hole in story mode with a gamepad alone.
        private Gamepad PlayWithAPad(int holesPlayed = 0)
        {
            StartAndCountLevels();
            // Gives each of the first holesPlayed levels a score of 4, for example 3 for the
            // scroll test, so the level scroll has played holes to move to.
            for (int i = 0; i < holesPlayed; i++)
                GamePrefManager.SetSceneScore(GameManager.Levels[i].FileName, 4);
            var pad = InputSystem.AddDevice<Gamepad>();
            Player.Press(pad.buttonSouth);
            // The first south press passes the title. The wait ends once the mode panel has
            // StoryMode selected, so the next press picks story mode.
            Assert.True(Engine.RunUntil(() => Selected == "StoryMode", 5f));
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Engine.Run(1f);
            Player.Press(pad.buttonSouth);
            // Waits until the first level's intro has ended, which is when levelsStarted reaches
            // 1.
            Assert.True(Engine.RunUntil(() => levelsStarted == 1, 30f));
            return pad;
        }

        // Passes the title with Enter, goes down the mode panel from Story, picks that mode and plays the level of the story splash.
        private void PickAModeAndPlayWithTheKeyboard(int downs)
        {
            // The caller must have called StartAndCountLevels first, because the final wait relies
            // on levelsStarted. With downs = 1 the smart-ball mode is chosen; with downs = 2 and
            // challenge mode finished, iron mode is chosen.
            var keys = Keyboard.current;
            Player.Press(keys.enterKey);
            Assert.True(Engine.RunUntil(() => Selected == "StoryMode", 5f));
            for (int i = 0; i < downs; i++)
                Player.Press(keys.downArrowKey);
            Player.Press(keys.enterKey);
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Engine.Run(1f);
            Player.Press(keys.enterKey);
            Assert.True(Engine.RunUntil(() => levelsStarted == 1, 30f));
        }

        /// <summary>
        /// InGameGui's isInTransition flag. Waits pair the expected selection with this flag being
        /// false, so the next presses come after the menu has finished switching.
        /// </summary>
        private static bool InTransition => Field<bool>(InGameGui.instance, "isInTransition");

        /// <summary>
        /// Opens the pause menu with the start button. The wait ends once buttons0 is selected and
        /// no transition is running.
        /// </summary>
        private static void OpenPauseMenu(Gamepad pad)
        {
            Player.Press(pad.startButton);
            Assert.True(Engine.RunUntil(() => Selected == "buttons0" && !InTransition, 5f));
        }

        // From a level, opens the pause menu, then its settings on the language tab.
        private static SettingsPanel OpenSettings(Gamepad pad)
        {
            OpenPauseMenu(pad);
            // In story mode, one down press from buttons0 lands on buttons2. In the keyboard test
            // with smart balls selected, the same press lands on buttons1.
            Player.Press(pad.dpad.down);
            Assert.Equal("buttons2", Selected);
            Player.Press(pad.buttonSouth);
            // The panel is read before it is shown, so the wait below can poll its
            // activeInHierarchy.
            var settings = Field<SettingsPanel>(InGameGui.instance, "settingsPanel");
            Assert.True(Engine.RunUntil(() => settings.gameObject.activeInHierarchy && Selected == "languageTab" && !InTransition, 5f));
            return settings;
        }

        [Fact]
        public void AGamepadAlonePassesTheTitleAndPlaysAHole()
        {
            var pad = PlayWithAPad();
            // Tilting the stick starts an aim, which shows a ShootIndicatorNew. East then cancels
            // the aim, and the stick is released so the aim does not start again.
            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            Engine.Run(1f);
            Assert.NotNull(Object.FindObjectOfType<ShootIndicatorNew>());
            Player.Press(pad.buttonEast);
            pad.leftStick.SetValue(Vector2.zero);
            Engine.Run(1f);
            Assert.Null(Object.FindObjectOfType<ShootIndicatorNew>());
            Assert.Equal("IDLE", GolferState);
            // East also closes the pause menu. The wait needs both IsInMenu and the transition to
            // be over before aiming again.
            OpenPauseMenu(pad);
            Player.Press(pad.buttonEast);
            Assert.True(Engine.RunUntil(() => !InGameGui.instance.IsInMenu && !InTransition, 10f));

            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            Engine.Run(1f);
            // South fires the aimed shot. Once the ball moves and StopBall has run, the hole is
            // expected to finish and Hole02 to load within 30 seconds.
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => Ball.isMoving, 5f));
            Engine.Run(0.5f);
            StopBall(15f);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Hole02", 30f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheKeyboardPicksAModeAndPressesAButtonOfThePauseMenu()
        {
            StartAndCountLevels();
            PickAModeAndPlayWithTheKeyboard(1);
            Assert.True(GamePrefManager.AreSmartBallsSelected());
            var keys = Keyboard.current;

            // Escape opens the pause menu. In this mode, down from buttons0 reaches buttons1, and
            // right from there reaches the scroll's startResetLevelButton.
            Player.Press(keys.escapeKey);
            Assert.True(Engine.RunUntil(() => Selected == "buttons0", 5f));
            Player.Press(keys.downArrowKey);
            Assert.Equal("buttons1", Selected);
            Player.Press(keys.rightArrowKey);
            Assert.Equal("startResetLevelButton", Selected);
            Player.Press(keys.enterKey);

            // Enter on startResetLevelButton loads a level, so a second intro end brings the count
            // to 2.
            Assert.True(Engine.RunUntil(() => levelsStarted == 2, 30f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheAimIndicatorHasASizeThatFollowsThePull()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var indicator = Object.FindObjectOfType<ShootIndicatorNew>(true);
            var circle = Field<ShootIndicatorCircle>(indicator, "circle").transform;
            var arrow = Field<Image>(Field<ShootLineArrowIndicator>(indicator, "arrow"), "arrowImage").rectTransform;
            // Player.Aim pulls by (-90, -60). The circle's x scale and the arrow's offset length
            // are recorded for that short pull, then the mouse moves to (780, 420) for a longer
            // one.
            Player.Aim(new Vector2(-90f, -60f));
            var shortCircle = circle.localScale.x;
            var shortArrow = arrow.anchoredPosition.magnitude;
            Mouse.current.position.SetValue(new Vector2(780f, 420f));
            Engine.Run(0.5f);

            Assert.InRange(indicator.zoomFactor, 0.2f, 5f);
            // InRange(short, 0.01, long - 0.01) needs the short value to be at least 0.01 and the
            // long pull's value to be larger by at least the same margin; the arrow uses a margin
            // of 1.
            Assert.InRange(shortCircle, 0.01f, circle.localScale.x - 0.01f);
            Assert.InRange(shortArrow, 1f, arrow.anchoredPosition.magnitude - 1f);
        }

        [Fact]
        public void AGamepadPluggedInOnTheLevelEndScreenLeavesItUsable()
        {
            HoleOutInChallengeMode();

            // The mouse that played has moved, then a gamepad comes.
            Mouse.current.delta.SetValue(new Vector2(5f, 5f));
            Engine.Step();
            Mouse.current.delta.SetValue(Vector2.zero);
            Engine.Step();
            var pad = InputSystem.AddDevice<Gamepad>();
            Engine.Run(2f);
            // Two seconds after the gamepad arrives, the end screen must still be shown with
            // nextLevelButton selected, so one south press moves on to Hole02.
            Assert.True(InGameGui.instance.IsEndScreenVisible);
            Assert.Equal("nextLevelButton", Selected);

            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Hole02", 30f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ThePadReachesResetAndTheWikiOnTheLevelEndScreen()
        {
            HoleOutInChallengeMode();
            var pad = InputSystem.AddDevice<Gamepad>();
            Assert.True(Engine.RunUntil(() => Selected == "nextLevelButton", 2f));
            // Left from nextLevelButton reaches resetLevelButton. Two right presses from there
            // pass nextLevelButton again and stop on wikiButton.
            Player.Press(pad.dpad.left);
            Assert.Equal("resetLevelButton", Selected);
            Player.Press(pad.dpad.right);
            Player.Press(pad.dpad.right);
            Assert.Equal("wikiButton", Selected);

            Player.Press(pad.buttonSouth);
            var wiki = Field<WikiPanel>(InGameGui.instance, "wikiPanel");
            Assert.True(Engine.RunUntil(() => wiki.gameObject.activeInHierarchy, 5f));
            // East closes the wiki panel that south opened.
            Player.Press(pad.buttonEast);
            Assert.True(Engine.RunUntil(() => !wiki.gameObject.activeInHierarchy, 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheKeyboardReachesIronModeOnceUnlockedAndStartsIt()
        {
            StartAndCountLevels();
            // Challenge mode is marked finished before the mode panel appears, so a third entry is
            // reachable with two down presses.
            GamePrefManager.SetHasFinishedChallengeMode();
            PickAModeAndPlayWithTheKeyboard(2);
            Assert.True(GamePrefManager.IsIronModeSelected());
        }

        [Fact]
        public void AfterTheSettingsCloseThePadReachesExitAndItsPanel()
        {
            var pad = PlayWithAPad();
            var settings = OpenSettings(pad);
            Player.Press(pad.buttonEast);
            // After settings close with east, the selection goes back to buttons2, the button that
            // opened them.
            Assert.True(Engine.RunUntil(() => !settings.gameObject.activeInHierarchy && !InTransition, 5f));
            Assert.Equal("buttons2", Selected);

            // Four down presses go from buttons2 to buttons9. South there opens the exit panel
            // with ToTitle selected, and two more down presses reach Cancel.
            for (int i = 0; i < 4; i++)
                Player.Press(pad.dpad.down);
            Assert.Equal("buttons9", Selected);
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => Selected == "ToTitle", 5f));
            Player.Press(pad.dpad.down);
            Player.Press(pad.dpad.down);
            Assert.Equal("Cancel", Selected);
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => Selected == "buttons9", 5f));
            Assert.False(Field<ExitPanel>(InGameGui.instance, "exitPanel").gameObject.activeInHierarchy);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheKeyboardAndThePadChooseALanguage()
        {
            var pad = PlayWithAPad();
            OpenSettings(pad);
            var keys = Keyboard.current;
            // Reads the label text of the LanguageButton on the selected object. It needs the
            // selection to carry that component.
            string SelectedLanguage() => Field<Text>(EventSystem.current.currentSelectedGameObject.GetComponent<LanguageButton>(), "label").text;
            // Down from languageTab selects English, and each right press steps to the next
            // language: English, German, then French below.
            Player.Press(keys.downArrowKey);
            Assert.Equal("English", SelectedLanguage());
            Player.Press(keys.rightArrowKey);
            Assert.Equal("German", SelectedLanguage());
            Player.Press(keys.enterKey);
            // Enter applies the selection at once: the current language becomes German and the
            // panel title reads "Einstellungen". The pad then continues from the same selection.
            Assert.Equal(SystemLanguage.German, LocalizationManager.instance.currentLanguage);
            Assert.Equal("Einstellungen", Object.FindObjectsOfType<Text>().Single(t => t.name == "Title").text);

            Player.Press(pad.dpad.right);
            Assert.Equal("French", SelectedLanguage());
            Player.Press(pad.buttonSouth);
            Assert.Equal(SystemLanguage.French, LocalizationManager.instance.currentLanguage);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UpFromExitLeadsBackToThePauseMenusColumn()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var keys = Keyboard.current;
            Player.Press(keys.escapeKey);
            Assert.True(Engine.RunUntil(() => Selected == "buttons0" && !InTransition, 5f));
            // Five down presses from buttons0 reach buttons9 here. Up from buttons9 goes to
            // buttons6, not to the last button passed, and down goes back to buttons9.
            for (int i = 0; i < 5; i++)
                Player.Press(keys.downArrowKey);
            Assert.Equal("buttons9", Selected);

            Player.Press(keys.upArrowKey);
            Assert.Equal("buttons6", Selected);
            Player.Press(keys.downArrowKey);
            Assert.Equal("buttons9", Selected);
        }

        [Fact]
        public void ThePadPicksALevelWithTheScrollsArrowsAndPlaysIt()
        {
            var pad = PlayWithAPad(3);
            var scroll = Field<FullScreenLevelScroll>(InGameGui.instance, "fullScreenScroll");
            OpenPauseMenu(pad);
            // Two right presses from buttons0 reach rightScrollButton. Each south press then needs
            // half a second to scroll one level, so two presses stop on index 2.
            Player.Press(pad.dpad.right);
            Player.Press(pad.dpad.right);
            Assert.Equal("rightScrollButton", Selected);
            Player.Press(pad.buttonSouth);
            Engine.Run(0.5f);
            Player.Press(pad.buttonSouth);
            Engine.Run(0.5f);
            Assert.Equal(2, scroll.CalculateNearestToMiddle());

            Player.Press(pad.dpad.left);
            Player.Press(pad.dpad.left);
            Assert.Equal("leftScrollButton", Selected);
            Player.Press(pad.buttonSouth);
            Engine.Run(0.5f);
            // One press of leftScrollButton goes back from index 2 to index 1. Starting that level
            // loads Hole02, which shows that index 1 is the second hole.
            Assert.Equal(1, scroll.CalculateNearestToMiddle());
            Player.Press(pad.dpad.right);
            Assert.Equal("startResetLevelButton", Selected);
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => levelsStarted == 2, 30f));
            Assert.Equal("Hole02", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ThePadSetsTheVolumeLeavesTheResetPanelAndChangesTheSettingsTab()
        {
            var pad = PlayWithAPad();
            OpenSettings(pad);
            // The right shoulder switches the settings tab and selects the SoundVolume slider.
            Player.Press(pad.rightShoulder);
            var sound = Field<Slider>(Object.FindObjectsOfType<ScaleButtonSound>().Single(s => s.name == "SoundVolume"), "slider");
            Assert.True(Engine.RunUntil(() => EventSystem.current.currentSelectedGameObject == sound.gameObject, 2f));
            var volume = GamePrefManager.GetSoundVol();
            Player.Press(pad.dpad.left);
            // A left press on the slider lowers the stored sound volume by 0.1, compared to 3
            // decimal places.
            Assert.Equal(volume - 0.1f, GamePrefManager.GetSoundVol(), 3);

            // Four down and three right presses from the slider reach ResetProgress. South opens
            // the reset panel with Confirm selected.
            for (int i = 0; i < 4; i++)
                Player.Press(pad.dpad.down);
            for (int i = 0; i < 3; i++)
                Player.Press(pad.dpad.right);
            Assert.Equal("ResetProgress", Selected);
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => Selected == "Confirm", 2f));
            // South on the button to the right of Confirm closes the reset panel, and the
            // selection goes back to the volume slider.
            Player.Press(pad.dpad.right);
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => EventSystem.current.currentSelectedGameObject == sound.gameObject, 2f));
            Assert.False(Field<ResetPanel>(InGameGui.instance, "resetPanel").gameObject.activeInHierarchy);

            // The right shoulder moves to the next settings tab, where Grain is selected.
            Player.Press(pad.rightShoulder);
            Assert.True(Engine.RunUntil(() => Selected == "Grain", 2f));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
