using UnityEngine;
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
            Click("ChallengeMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Assert.True(GamePrefManager.AreSmartBallsSelected());
            Assert.False(GamePrefManager.IsIronModeSelected());

            StartToTitle();
            PassTitle();

            Assert.Null(Object.FindObjectOfType<ChooseGameModePanel>());
            Assert.True(Splash.gameObject.activeInHierarchy);
        }

        // Starts with the first three holes played, in story mode, until the level scroll shows.
        private static FullScreenLevelScroll StartWithThreeHolesPlayed()
        {
            StartToTitle();
            for (int i = 0; i < 3; i++)
                GamePrefManager.SetSceneScore(GameManager.Levels[i].FileName, 4);
            PassTitle();
            Click("StoryMode");
            var scroll = Field<FullScreenLevelScroll>(InGameGui.instance, "fullScreenScroll");
            Assert.True(Engine.RunUntil(() => scroll.gameObject.activeInHierarchy, 5f));
            return scroll;
        }

        [Fact]
        public void ALevelChosenOnTheScrollLoadsAndStarts()
        {
            var scroll = StartWithThreeHolesPlayed();
            var started = false;
            SceneController.LevelIntro += intro => started |= !intro;

            scroll.SnapToElementInstant(2);
            scroll.StartLevel();

            Assert.True(Engine.RunUntil(() => started, 30f));
            Assert.Equal("Hole03", SceneManager.GetActiveScene().name);
            Assert.Equal(2, GameManager.instance.GetCurrentLevelIndex());
            Assert.Contains("strokes", Field<Text>(Field<IngameScoreText>(InGameGui.instance, "ingameScoreText"), "scoreText").text);
            Assert.Contains("5</color>", Field<Text>(Field<IngameScoreText>(InGameGui.instance, "ingameScoreText"), "scoreText").text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheZoomedOutScrollListsTheLevelsReachedAndPicksOne()
        {
            var scroll = StartWithThreeHolesPlayed();
            var zoomed = Field<SelectLevelScroll>(InGameGui.instance, "selectLevelScroll");

            InGameGui.instance.SwitchScrolls();
            Assert.True(Engine.RunUntil(() => zoomed.gameObject.activeInHierarchy && !Field<bool>(InGameGui.instance, "switchingScrolls"), 5f));
            var levels = zoomed.GetComponentsInChildren<FullScreenLevelScrollElement>();
            Assert.Equal(4, levels.Length);

            levels[2].Clicked();

            Assert.True(Engine.RunUntil(() => scroll.gameObject.activeInHierarchy && !zoomed.gameObject.activeInHierarchy, 5f));
            Assert.Equal(2, scroll.CalculateNearestToMiddle());
        }

        [Fact]
        public void TheQuickMenuPausesResumesAndLeadsBackToTheTitle()
        {
            StartToMainMenu();
            PlayLevelFromMenu();

            Click(InGameGui.instance.QuickMenuButtons.OpenButton);
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsInMenu && Time.timeScale == 0f && !Field<bool>(InGameGui.instance, "isInTransition"), 10f));

            InGameGui.instance.Cancel();
            Assert.True(Engine.RunUntil(() => !InGameGui.instance.IsInMenu && Time.timeScale == 1f, 10f));

            Click(InGameGui.instance.QuickMenuButtons.OpenButton);
            Engine.Run(2f);
            Click(Field<Button>(Field<IngameButtons>(InGameGui.instance, "menuButtons"), "exitButton"));

            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASkippedLevelIsConfirmedThenTheNextOneLoads()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            InGameGui.instance.SkipLevelClicked();
            Engine.Run(1f);

            Click(Field<Button>(InGameGui.instance.confirmationMenuSkipSwitch, "confirmButton"));

            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Hole02", 10f));
            Assert.Equal(-100, GamePrefManager.GetSceneScore("Hole01"));
        }
    }
}
