/*
 * Drives the mode choice, the level scrolls, the pause menu and the level end screen with mouse
 * clicks and taps, then checks the scene that loads, the stored scores and which panels are shown.
 * A level is played with holes marked as played beforehand, the pause menu is opened, and then a
 * button, scroll arrow or zoomed-out level is clicked. LoadsAndTheShotFlies is the shared check
 * after a load: it subscribes to the end of the next level intro, runs the load action, checks the
 * active scene name and fires one shot. The pause buttons are reached by index through
 * PauseButton, and panels are read by their member names through Field.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class LevelSelectTests : GameTest
    {
        [Fact]
        public void TheChosenModeIsKeptAndAskedOnlyOnce()
        {
            StartToTitle();
            PassTitle();
            // Choosing ChallengeMode selects smart balls but not iron mode. After a restart, the
            // splash shows without a ChooseGameModePanel, because the stored mode is reused.
            Click("ChallengeMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Assert.True(GamePrefManager.AreSmartBallsSelected());
            Assert.False(GamePrefManager.IsIronModeSelected());

            StartToTitle();
            PassTitle();

            Assert.Null(Object.FindObjectOfType<ChooseGameModePanel>());
            Assert.True(Splash.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Read through InGameGui each time it is used, rather than once per test.
        /// </summary>
        private static FullScreenLevelScroll Scroll => Field<FullScreenLevelScroll>(InGameGui.instance, "fullScreenScroll");

        // Starts with the first three holes played, in story mode, and plays the first from the main menu.
        private static void PlayTheFirstOfThreeHolesPlayed()
        {
            StartToTitle();
            // Scores are written after StartToTitle and before the title is passed, so the three
            // holes count as played when the level scroll is built.
            for (int i = 0; i < 3; i++)
                GamePrefManager.SetSceneScore(GameManager.Levels[i].FileName, 4);
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
        }

        // Does what loads a level, waits until the level has started, then shoots: the ball flies.
        private static void LoadsAndTheShotFlies(Action load, string level)
        {
            // A local flag, set only by an intro event raised with false. The |= keeps it true
            // once set, and subscribing before load() catches an intro that ends during the load
            // itself.
            var started = false;
            SceneController.LevelIntro += intro => started |= !intro;
            load();
            Assert.True(Engine.RunUntil(() => started, 30f));
            Assert.Equal(level, SceneManager.GetActiveScene().name);
            ShootWithMouse();
            // Opening the pause menu sets timeScale to 0, so a value of 1 after the shot shows the
            // loaded level is not left paused.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ALevelPickedWithTheArrowsLoadsAndItsFirstShotFlies()
        {
            PlayTheFirstOfThreeHolesPlayed();
            OpenPauseMenu();
            var right = Field<ScrollButton>(Scroll, "rightScrollButton");
            // Each click on the right arrow is followed by half a second, so the scroll settles on
            // the next level. Two clicks go from index 0 to 2, and index 2 is Hole03.
            Player.Click(right.gameObject);
            Engine.Run(0.5f);
            Player.Click(right.gameObject);
            Engine.Run(0.5f);
            Assert.Equal(2, Scroll.CalculateNearestToMiddle());

            LoadsAndTheShotFlies(() => Click(Field<Button>(Scroll, "startResetLevelButton")), "Hole03");
            Assert.Equal(2, GameManager.instance.GetCurrentLevelIndex());
            // The score text is read from the in-game score display after the shot, and is checked
            // for its label and a coloured 5.
            var score = Field<Text>(Field<IngameScoreText>(InGameGui.instance, "ingameScoreText"), "scoreText").text;
            Assert.Contains("strokes", score);
            Assert.Contains("5</color>", score);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnArrowHeldDownScrollsOnAndStopsOnALevel()
        {
            PlayTheFirstOfThreeHolesPlayed();
            OpenPauseMenu();

            // The right arrow is held for 1.5 seconds instead of clicked. After a further second
            // the scroll must have passed level 0 and stopped, with its start button shown.
            Player.Click(Field<ScrollButton>(Scroll, "rightScrollButton").gameObject, 1.5f);
            Engine.Run(1f);

            Assert.True(Scroll.CalculateNearestToMiddle() > 0);
            Assert.True(Field<Button>(Scroll, "startResetLevelButton").gameObject.activeInHierarchy);
        }

        [Fact]
        public void ALevelPickedOnTheZoomedOutScrollLoadsAndItsFirstShotFlies()
        {
            PlayTheFirstOfThreeHolesPlayed();
            OpenPauseMenu();
            TapZoomedOutLevel(2, 1);

            LoadsAndTheShotFlies(() => Click(Field<Button>(Scroll, "startResetLevelButton")), "Hole03");
        }

        // Zooms out with the zoom button, taps a level the given number of times, a tenth of a second apart, and sees the
        // full-screen scroll come back on that level.
        private static void TapZoomedOutLevel(int level, int taps)
        {
            var zoomed = Field<SelectLevelScroll>(InGameGui.instance, "selectLevelScroll");
            Click(Field<LevelSelectZoomButton>(InGameGui.instance, "zoomButton").GetButton());
            // The wait needs the zoomed-out scroll shown and InGameGui's switchingScrolls flag
            // false before tapping. The zoomed-out scroll must hold exactly 4 level elements.
            Assert.True(Engine.RunUntil(() => zoomed.gameObject.activeInHierarchy && !Field<bool>(InGameGui.instance, "switchingScrolls"), 5f));
            var levels = zoomed.GetComponentsInChildren<FullScreenLevelScrollElement>();
            Assert.Equal(4, levels.Length);
            var tapped = levels[level].GetComponent<RectTransform>();
            // The rect's x and y give its lower-left corner in local space, so adding half the
            // width and height gives the local centre. For example, x = -50 and width = 100 give
            // 0. TransformPoint turns that centre into a world point for the mouse.
            Mouse.current.position.SetValue(tapped.TransformPoint(new Vector3(tapped.rect.x + tapped.rect.width / 2f, tapped.rect.y + tapped.rect.height / 2f)));
            for (int i = 0; i < taps; i++)
            {
                Player.Press(Mouse.current.leftButton);
                Engine.Run(0.1f);
            }
            Assert.True(Engine.RunUntil(() => Scroll.gameObject.activeInHierarchy && !zoomed.gameObject.activeInHierarchy, 5f));
            // The tap must switch back to the full-screen scroll centred on the tapped element's
            // index.
            Assert.Equal(level, Scroll.CalculateNearestToMiddle());
        }

        [Fact]
        public void AfterTheWikiClosesALevelIsPickedOnTheZoomedOutScroll()
        {
            PlayTheFirstOfThreeHolesPlayed();
            OpenPauseMenu();
            // Pause button 4 opens the wiki. Escape closes it back into the pause menu, which must
            // still be open before the zoomed-out tap.
            Click(PauseButton(4));
            var wiki = Field<WikiPanel>(InGameGui.instance, "wikiPanel");
            Assert.True(Engine.RunUntil(() => wiki.gameObject.activeInHierarchy && !Field<bool>(InGameGui.instance, "isInTransition"), 5f));
            Player.Press(Keyboard.current.escapeKey);
            Assert.True(Engine.RunUntil(() => !wiki.gameObject.activeInHierarchy && !Field<bool>(InGameGui.instance, "isInTransition"), 5f));
            Assert.True(InGameGui.instance.IsInMenu);

            TapZoomedOutLevel(2, 1);
        }

        [Fact]
        public void ADoubleTapOnAZoomedOutLevelShowsItAndLeavesTheZoomButtonWorking()
        {
            PlayTheFirstOfThreeHolesPlayed();
            OpenPauseMenu();

            // Two taps 0.1 seconds apart on level 1. The zoom button must still work afterwards,
            // once scroll switching has finished.
            TapZoomedOutLevel(1, 2);

            Assert.True(Engine.RunUntil(() => !Field<bool>(InGameGui.instance, "switchingScrolls"), 5f));
            TapZoomedOutLevel(2, 1);
        }

        [Fact]
        public void ThePauseMenuContinuesThenExitLeadsToTheTitleFromWhichALevelRuns()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            // Button 1 stays hidden both in the level and in this pause menu, and button 5 is
            // hidden too. The theory below shows button 5 opening the artbook once the whole game
            // is finished.
            Assert.False(PauseButton(1).gameObject.activeInHierarchy);
            OpenPauseMenu();
            Assert.Equal(0f, Time.timeScale);
            Assert.False(PauseButton(1).gameObject.activeInHierarchy);
            Assert.False(PauseButton(5).gameObject.activeInHierarchy);

            // Button 0 continues the game: the menu closes, timeScale is back to 1, and the quick
            // menu's open button is shown.
            Click(PauseButton(0));
            Assert.True(Engine.RunUntil(() => !InGameGui.instance.IsInMenu && Time.timeScale == 1f, 10f));
            Assert.True(InGameGui.instance.QuickMenuButtons.OpenButton.gameObject.activeInHierarchy);

            OpenPauseMenu();
            // Button 9 opens the exit panel. Its ToTitle button leads to a PressAnyKeyToContinue
            // screen, with the quick menu buttons hidden.
            Click(PauseButton(9));
            Engine.Run(1f);
            Click("ToTitle");
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f));
            Assert.False(InGameGui.instance.QuickMenuButtons.gameObject.activeInHierarchy);
            PassTitleToMainMenu();
            LoadsAndTheShotFlies(() => Splash.Confirm(), "Hole01");
            Assert.Empty(Engine.Exceptions);
        }

        [Theory]
        [InlineData(2, "settingsPanel")]
        [InlineData(3, "profilePanel")]
        [InlineData(4, "wikiPanel")]
        [InlineData(5, "artbookPanel")]
        public void APauseMenuButtonOpensItsPanel(int button, string panel)
        {
            StartToMainMenu();
            // The whole game is marked finished, so every button in the data, including 5 for the
            // artbook, is shown before it is clicked.
            GamePrefManager.FinishedWholeGame();
            PlayLevelFromMenu();
            OpenPauseMenu();

            Click(PauseButton(button));

            Assert.True(Engine.RunUntil(() => Field<Component>(InGameGui.instance, panel).gameObject.activeInHierarchy, 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ExitThenQuitEndsTheGameAndSaves()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            OpenPauseMenu();
            Click(PauseButton(9));
            Engine.Run(1f);
            // The save file is deleted after the exit panel opens, so its presence after Quit
            // comes from the Quit click alone.
            File.Delete(SaveFile);

            Click("Quit");

            Assert.True(File.Exists(SaveFile));
        }

        [Fact]
        public void ResetLevelFromThePauseMenuLoadsTheLevelAgain()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            OpenPauseMenu();

            LoadsAndTheShotFlies(() => Click(PauseButton(6)), "Hole01");
        }

        [Fact]
        public void ASkippedLevelIsConfirmedThenTheNextOneRuns()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            // The score is set to the hole's Pair plus 5 before skipping. The assertion then finds
            // -100 stored for Hole01, not that score.
            InGameGui.instance.UpdateScore(GameManager.instance.GetCurrentLevel().Pair + 5);
            OpenPauseMenu();
            Click(Field<Button>(Scroll, "skipLevelButton"));
            Engine.Run(1f);

            LoadsAndTheShotFlies(() => Click(Field<Button>(InGameGui.instance.confirmationMenuSkipSwitch, "confirmButton")), "Hole02");
            Assert.Equal(-100, GamePrefManager.GetSceneScore("Hole01"));
        }

        [Fact]
        public void AProgressResetFromALevelLeadsToTheTitleThenALevelRuns()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            OpenPauseMenu();
            Click(PauseButton(2));
            Engine.Run(1f);
            Click("ResetProgress");
            Engine.Run(1f);
            // Back closes the reset panel without resetting. The second ResetProgress followed by
            // Confirm is the one that leads to the title.
            Click("Back");
            Assert.False(Field<ResetPanel>(InGameGui.instance, "resetPanel").gameObject.activeInHierarchy);
            Click("ResetProgress");
            Engine.Run(1f);
            Click("Confirm");

            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f));
            Assert.False(InGameGui.instance.QuickMenuButtons.OpenButton.gameObject.activeInHierarchy);
            Assert.False(InGameGui.instance.IsInMenu);
            // Each panel's name is passed as the assertion message, so a failure names the panel
            // that is still shown.
            foreach (var panel in new[] { "settingsPanel", "resetPanel", "fullScreenScroll" })
                Assert.False(Field<Component>(InGameGui.instance, panel).gameObject.activeInHierarchy, panel);
            PassTitleToMainMenu();
            LoadsAndTheShotFlies(() => Splash.Confirm(), "Hole01");
            Assert.False(InGameGui.instance.IsInMenu);
            Assert.False(Field<SettingsPanel>(InGameGui.instance, "settingsPanel").gameObject.activeInHierarchy);
            // After the reset, Hole01's stored score is 0 even though the level was played before.
            Assert.Equal(0, GamePrefManager.GetSceneScore("Hole01"));
        }

        [Fact]
        public void TheEndScreensResetLoadsTheLevelAgain()
        {
            HoleOutInChallengeMode();
            Engine.Run(1f);

            // The end screen's resetLevelButton reloads Hole01 and hides the end screen.
            LoadsAndTheShotFlies(() => Click(Field<Button>(Field<LevelEndScreen>(InGameGui.instance, "levelEndScreen"), "resetLevelButton")), "Hole01");
            Assert.False(InGameGui.instance.IsEndScreenVisible);
        }
    }
}
