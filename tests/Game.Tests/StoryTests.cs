/*
 * Plays the story parts of the game end to end through the GameTest harness: the first-hole
 * tutorial, the intro, the artbook, wiki unlocks, the final cinematic, the end scene with its
 * typed line, and the credits with the return to the first hole. Input is fed by setting Mouse and
 * Gamepad control values or with Player.Press. Time is then advanced with Engine.Run, or polled
 * with Engine.RunUntil, whose true or false result is asserted. Fields are read by string name
 * through Field<T>, so the compiler does not check those names. Most tests end by asserting that
 * Engine.Exceptions stayed empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Example;
using VeldeFen.GolfClubWasteland;
using VeldeFen.GolfClubWasteland.Gameplay.IndividualElementsControllers.SceneEndings;
using VeldeFen.Subtitles;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class StoryTests : GameTest
    {
        // Shoots the ball with a mouse drag and stops it at x, as PlayTests does.
        private static void ShootAndStopAt(float x)
        {
            ShootWithMouse();
            Engine.Run(0.3f);
            // Callers pass 15f in the tests that expect the hole to end and 0f in the tutorial.
            StopBall(x);
        }

        [Fact]
        public void TheTutorialOfTheFirstHoleAdvancesWithTheShotAndTheCameraMove()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var guide = Field<GuideController>(InGameGui.instance, "guide");

            Engine.Run(1f);
            // Steps come from the first instructions panel; the message asserts show index 0 is
            // the shooting hint and index 1 the camera hint.
            var steps = Field<List<InstructionStep>>(Field<List<InstructionsPanel>>(guide, "instructions")[0], "ingameSteps");
            Assert.True(guide.gameObject.activeInHierarchy);
            Assert.Equal("Drag back with the mouse and let go to shoot.", Field<Text>(steps[0], "message").text);
            // Holds the right button while the mouse position changes. Press, move and release
            // each get their own 0.2 run so they are not applied together.
            void MoveCamera(Vector2 to)
            {
                Mouse.current.rightButton.SetValue(1f);
                Engine.Run(0.2f);
                Mouse.current.position.SetValue(to);
                Engine.Run(0.2f);
                Mouse.current.rightButton.SetValue(0f);
                Engine.Run(0.2f);
            }
            MoveCamera(new Vector2(900f, 500f));
            // Moving the camera first must not skip ahead: the shooting step stays active until a
            // shot is made.
            Assert.True(steps[0].gameObject.activeInHierarchy);

            ShootAndStopAt(0f);
            Engine.Run(1f);
            // After the shot the guide moves on to the camera step.
            Assert.True(steps[1].gameObject.activeInHierarchy);
            Assert.Equal("Hold the right button and drag to look around.", Field<Text>(steps[1], "message").text);

            MoveCamera(new Vector2(600f, 500f));
            // Completing the camera step closes the guide; RunUntil gives false if that takes
            // longer than 5.
            Assert.True(Engine.RunUntil(() => !guide.gameObject.activeInHierarchy, 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheIntroPlaysOnTheFirstLaunchAndNotOnceTheFirstHoleHasAScore()
        {
            // The intro is looked up again after each start instead of being kept from the first
            // one.
            IntroAnimation Intro() => Field<IntroAnimation>(Field<SelectMode>(MainMenu.instance, "selectMode"), "introAnim");
            StartToTitle();
            Assert.True(Intro().animator.GetBool("PlayIntro"));
            // More than 20 of game time passes inside StartToTitle when the intro plays; the
            // second start must take under 20 once it is skipped.
            Assert.True(Time.time > 20f);

            // Any stored score for Hole01 turns the intro off on the next start; the value 3
            // itself is not checked.
            GamePrefManager.SetSceneScore("Hole01", 3);
            StartToTitle();
            Assert.False(Intro().animator.GetBool("PlayIntro"));
            Assert.True(Time.time < 20f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheArtbookOpensTurnsItsPagesAndCloses()
        {
            StartToMainMenu();
            var artbook = Field<ArtbookPanel>(InGameGui.instance, "artbookPanel");
            var visible = new List<bool>();
            // Visible is static; the handler records every reported visibility in order.
            ArtbookPanel.Visible += visible.Add;

            InGameGui.instance.ShowArtbookPanel();
            Engine.Run(1f);
            var page = Field<RawImage>(artbook, "page");
            var first = page.texture;
            Assert.NotNull(first);
            // The page turn takes effect at once: the texture is checked without running the
            // engine.
            InGameGui.instance.Select(Vector2.right);
            Assert.NotNull(page.texture);
            Assert.NotSame(first, page.texture);

            InGameGui.instance.Cancel();
            Assert.True(Engine.RunUntil(() => !artbook.gameObject.activeInHierarchy, 5f));
            // Exactly one show and then one hide must be reported.
            Assert.Equal(new[] { true, false }, visible);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AHoleInOneUnlocksAWikiEntryThatTheEndScreensWikiButtonShows()
        {
            StartToMainMenu("ChallengeMode");
            PlayLevelFromMenu();

            ShootAndStopAt(15f);
            var notification = Field<Text>(Field<BallNotification>(InGameGui.instance, "ballNotification"), "messageLabel");
            // The end screen and the unlock message must both hold at the same poll.
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsEndScreenVisible && notification.text == "New wiki entry unlocked", 10f));

            Click(Field<Button>(Field<LevelEndScreen>(InGameGui.instance, "levelEndScreen"), "wikiButton"));
            Engine.Run(1f);
            var wiki = Field<WikiPanel>(InGameGui.instance, "wikiPanel");
            Assert.True(wiki.gameObject.activeInHierarchy);
            Assert.Equal("Hole 1, note 1: what the course keeps.", Field<Text>(wiki, "entryText").text);
            // Select on the panel moves from the first entry to the second.
            wiki.Select(Vector2.right);
            Assert.Equal("Hole 1, note 2: what the course keeps.", Field<Text>(wiki, "entryText").text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheLastHolesEndPlaysItsCinematicWithSubtitlesThenTheEndLoads()
        {
            StartToTitle();
            // Sets the last played level to the cinematic level before passing the title, so
            // StoryMode resumes there.
            GamePrefManager.SetLastPlayedLevel(GameManager.Levels.FindIndex(l => l.FileName == Scenes.CinematicLevel));
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
            var cinematic = Field<CinematicPlayer>(Object.FindObjectOfType<SceneController>(), "cinematic");
            var subtitle = Field<Text>(Field<SubtitlePlayer>(cinematic, "subtitlePlayer"), "subtitleLabel");

            ShootAndStopAt(15f);

            // The cinematic starts only after the hole ends, so this wait has to cover the ball
            // stopping and the end of the hole.
            Assert.True(Engine.RunUntil(() => cinematic.IsPlaying, 20f));
            // During the cinematic the playable golfer is hidden and the cinematic golfer is
            // shown.
            Assert.False(Field<ZuckoController>(cinematic, "zuckoController").gameObject.activeInHierarchy);
            Assert.True(Field<Transform>(cinematic, "cinematicZucko").gameObject.activeInHierarchy);
            Assert.True(Engine.RunUntil(() => subtitle.enabled && subtitle.text == "It begins.", 5f));
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TheEnd", 30f));
            Assert.Empty(Engine.Exceptions);
        }

        // Starts the game at the last level, the end, and confirms its splash until the end scene loads.
        private static void StartTheEnd()
        {
            StartToTitle();
            // Count - 1 is the last level's index; with the 35 levels checked in StartTests that
            // is 34.
            GamePrefManager.SetLastPlayedLevel(GameManager.Levels.Count - 1);
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Splash.Confirm();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TheEnd", 20f));
        }

        [Fact]
        public void TheEndTypesItsLineLetterByLetterThenFadesIt()
        {
            StartTheEnd();
            var line = Field<Text>(Object.FindObjectOfType<TextTypeAnim>(), "typeText");

            // Polling for a prefix first shows that the line builds up over time instead of
            // appearing all at once.
            Assert.True(Engine.RunUntil(() => line.text == "The e", 10f));
            Assert.True(Engine.RunUntil(() => line.text == "The end", 10f));
            // Alpha is still exactly 1 once the full line is shown, and must then reach exactly 0.
            Assert.Equal(1f, line.canvasRenderer.GetAlpha());
            Assert.True(Engine.RunUntil(() => line.canvasRenderer.GetAlpha() == 0f, 5f));
        }

        [Fact]
        public void TheWikiTutorialAndEndingTextsReadInEachLanguage()
        {
            StartToMainMenu();
            InGameGui.instance.ShowSettinsPanel();
            Engine.Run(1f);
            // Each of the three actions gives four keys: plain, Controller, Controller with _PS4
            // and Controller with _XBOX. For example SHOOT_BALL gives SHOOT_BALL,
            // ControllerSHOOT_BALL, ControllerSHOOT_BALL_PS4 and ControllerSHOOT_BALL_XBOX, so
            // there are 12 keys in all.
            var steps = new[] { "SHOOT_BALL", "MOVE_CAMERA", "ZOOM_CAMERA" }.SelectMany(s => new[] { s, "Controller" + s, "Controller" + s + "_PS4", "Controller" + s + "_XBOX" });
            // n counts only the unlocks above zero, so a level at index 2 with WikiUnlock1 0 and
            // WikiUnlock2 5 yields just Wiki2_0.
            var keys = GameManager.Levels.SelectMany((level, i) => new[] { level.WikiUnlock1, level.WikiUnlock2 }.Where(unlock => unlock > 0).Select((_, n) => $"Wiki{i}_{n}"))
                .Concat(steps.Concat(new[] { "HAZARD", "ControllerHAZARD" }).Select(s => "InstructionStep" + s))
                .Concat(Enumerable.Range(0, 9).Select(i => "GameEnd" + i)).Append("wikiLocked").ToList();

            var languages = new List<SystemLanguage>();
            foreach (var language in Object.FindObjectsOfType<LanguageButton>())
            {
                language.button.onClick.Invoke();
                languages.Add(LocalizationManager.instance.currentLanguage);
                // A value equal to its own key counts as a missing text.
                Assert.All(keys, key => Assert.NotEqual(key, LocalizationManager.instance.GetLocalizedValue(key)));
            }
            // Sorting both lists checks that the buttons cover exactly Scenes.Languages, each
            // once, whatever order FindObjectsOfType returns them in.
            Assert.Equal(Scenes.Languages.OrderBy(l => l), languages.OrderBy(l => l));
        }

        [Fact]
        public void TheEndingWalksToTheCreditsAndReturnsToTheFirstHole()
        {
            StartTheEnd();
            Engine.Run(1f);

            InGameGui.instance.Confirm();
            Assert.True(Engine.RunUntil(() => !Splash.gameObject.activeInHierarchy, 10f));
            Engine.Run(5f);
            Mouse.current.position.SetValue(new Vector2(1900f, 540f));
            // A one-step left click at (1900, 540) is the only input given before the credit texts
            // are awaited.
            Mouse.current.leftButton.SetValue(1f);
            Engine.Step();
            Mouse.current.leftButton.SetValue(0f);

            var endGame = Field<EngGameCreditsText>(InGameGui.instance, "endGameCredits");
            Assert.True(Engine.RunUntil(() => Field<Text>(endGame, "endGame").text == "The last ball has fallen.", 200f, 0.1f));
            var credits = Field<Text>(endGame, "scrollCredits");
            Assert.True(Engine.RunUntil(() => credits.text == "Thanks for playing", 200f, 0.1f));
            // Reaching the credits records in the preferences that the whole game is finished.
            Assert.True(GamePrefManager.HasFinishedWholeGame());
            var artbook = Field<ArtbookPanel>(InGameGui.instance, "artbookPanel");
            Assert.True(Engine.RunUntil(() => artbook.gameObject.activeInHierarchy, 60f, 0.1f));
            Engine.Run(1f);
            InGameGui.instance.Cancel();

            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Hole01", 20f));
            // Afterwards the progress points to level 0, time runs at normal speed again, and the
            // first level scroll element sits at x 600.
            Assert.Equal(0, GamePrefManager.GetLastPlayedLevel());
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(600f, Field<FullScreenLevelScroll>(InGameGui.instance, "fullScreenScroll").GetComponentsInChildren<FullScreenLevelScrollElement>(true)[0].GetPosition().x);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheEndingIsWalkedWithTheStickAndItsMenusHearEachPadPressOnce()
        {
            StartTheEnd();
            // The game is marked finished before any pad input, so this ending runs as if the
            // credits had already been seen.
            GamePrefManager.FinishedWholeGame();
            var pad = InputSystem.AddDevice<Gamepad>();
            Engine.Run(1f);
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => !Splash.gameObject.activeInHierarchy, 10f));
            Engine.Run(5f);
            var golfer = Object.FindObjectOfType<ZuckoEndGameController>().transform;
            var start = golfer.position.x;

            pad.leftStick.SetValue(Vector2.right);
            Engine.Run(2f);
            pad.leftStick.SetValue(Vector2.zero);
            // Two seconds of full right stick must move the golfer more than one unit to the
            // right.
            Assert.True(golfer.position.x > start + 1f);
            Player.Press(pad.startButton);
            // Start opens the menu; the wait also covers the end of the transition, since presses
            // made during it are not counted on.
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsInMenu && !Field<bool>(InGameGui.instance, "isInTransition"), 5f));

            // One shoulder press moves one settings tab; one d-pad press turns one artbook page.
            PressUntilSelected(pad, "buttons2");
            var settings = Field<SettingsPanel>(InGameGui.instance, "settingsPanel");
            Player.Press(pad.buttonSouth);
            // The panel must be shown and its transition finished, plus 0.5 more, before the
            // shoulder press is tested.
            Assert.True(Engine.RunUntil(() => settings.gameObject.activeInHierarchy && !Field<bool>(InGameGui.instance, "isInTransition"), 5f));
            Engine.Run(0.5f);
            Player.Press(pad.rightShoulder);
            Assert.Equal(1, Field<int>(settings, "selectedID"));
            Player.Press(pad.buttonEast);
            Assert.True(Engine.RunUntil(() => !settings.gameObject.activeInHierarchy && !Field<bool>(InGameGui.instance, "isInTransition"), 5f));
            Assert.True(InGameGui.instance.IsInMenu);
            PressUntilSelected(pad, "buttons5");
            var artbook = Field<ArtbookPanel>(InGameGui.instance, "artbookPanel");
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => artbook.gameObject.activeInHierarchy, 5f));
            Player.Press(pad.dpad.right);
            Assert.Equal(1, Field<int>(artbook, "currentPage"));
            Player.Press(pad.buttonEast);
            Assert.True(Engine.RunUntil(() => !artbook.gameObject.activeInHierarchy, 5f));
            // The second East press leaves the menu entirely; the first one only closed the
            // artbook.
            Player.Press(pad.buttonEast);
            Assert.True(Engine.RunUntil(() => !InGameGui.instance.IsInMenu && !Field<bool>(InGameGui.instance, "isInTransition"), 10f));

            // The mouse still walks him.
            var before = golfer.position.x;
            // Clicks the screen point two units left of the golfer, so he should walk left by more
            // than one unit.
            Mouse.current.position.SetValue(Camera.main.WorldToScreenPoint(golfer.position - new Vector3(2f, 0f)));
            Player.Press(Mouse.current.leftButton);
            Engine.Run(2f);
            Assert.True(golfer.position.x < before - 1f);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Presses the d-pad down until the named button is selected, checking before each press,
        /// so nothing is pressed if it is already selected. After ten presses without success, the
        /// final Assert fails. A null selection has a null name and keeps the loop pressing.
        /// </summary>
        private static void PressUntilSelected(Gamepad pad, string button)
        {
            for (int i = 0; i < 10 && EventSystem.current.currentSelectedGameObject?.name != button; i++)
                Player.Press(pad.dpad.down);
            Assert.Equal(button, EventSystem.current.currentSelectedGameObject?.name);
        }
    }
}
