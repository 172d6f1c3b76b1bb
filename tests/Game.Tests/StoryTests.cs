using System.Collections.Generic;
using UnityEngine;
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
            StopBall(x);
        }

        [Fact]
        public void TheTutorialOfTheFirstHoleAdvancesWithTheShotAndTheCameraMove()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var guide = Field<GuideController>(InGameGui.instance, "guide");

            Engine.Run(1f);
            var steps = Field<List<InstructionStep>>(Field<List<InstructionsPanel>>(guide, "instructions")[0], "ingameSteps");
            Assert.True(guide.gameObject.activeInHierarchy);
            Assert.Equal("InstructionStepSHOOT_BALL", Field<Text>(steps[0], "message").text);

            ShootAndStopAt(0f);
            Engine.Run(1f);
            Assert.True(steps[1].gameObject.activeInHierarchy);
            Assert.Equal("InstructionStepMOVE_CAMERA", Field<Text>(steps[1], "message").text);

            Mouse.current.rightButton.SetValue(1f);
            Engine.Run(0.2f);
            Mouse.current.position.SetValue(new Vector2(600f, 500f));
            Engine.Run(0.2f);
            Mouse.current.rightButton.SetValue(0f);
            Assert.True(Engine.RunUntil(() => !guide.gameObject.activeInHierarchy, 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheIntroPlaysOnTheFirstLaunchAndNotOnceTheFirstHoleHasAScore()
        {
            IntroAnimation Intro() => Field<IntroAnimation>(Field<SelectMode>(MainMenu.instance, "selectMode"), "introAnim");
            StartToTitle();
            Assert.True(Intro().animator.GetBool("PlayIntro"));
            Assert.True(Time.time > 20f);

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
            ArtbookPanel.Visible += visible.Add;

            InGameGui.instance.ShowArtbookPanel();
            Engine.Run(1f);
            var page = Field<RawImage>(artbook, "page");
            var first = page.texture;
            Assert.NotNull(first);
            InGameGui.instance.Select(Vector2.right);
            Assert.NotNull(page.texture);
            Assert.NotSame(first, page.texture);

            InGameGui.instance.Cancel();
            Assert.True(Engine.RunUntil(() => !artbook.gameObject.activeInHierarchy, 5f));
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
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsEndScreenVisible && notification.text == "New wiki entry unlocked", 10f));

            Click(Field<Button>(Field<LevelEndScreen>(InGameGui.instance, "levelEndScreen"), "wikiButton"));
            Engine.Run(1f);
            var wiki = Field<WikiPanel>(InGameGui.instance, "wikiPanel");
            Assert.True(wiki.gameObject.activeInHierarchy);
            Assert.Equal("Wiki0_0", Field<Text>(wiki, "entryText").text);
            wiki.Select(Vector2.right);
            Assert.Equal("Wiki0_1", Field<Text>(wiki, "entryText").text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheLastHolesEndPlaysItsCinematicWithSubtitlesThenTheEndLoads()
        {
            StartToTitle();
            GamePrefManager.SetLastPlayedLevel(GameManager.Levels.FindIndex(l => l.FileName == Scenes.CinematicLevel));
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
            var cinematic = Field<CinematicPlayer>(Object.FindObjectOfType<SceneController>(), "cinematic");
            var subtitle = Field<Text>(Field<SubtitlePlayer>(cinematic, "subtitlePlayer"), "subtitleLabel");

            ShootAndStopAt(15f);

            Assert.True(Engine.RunUntil(() => cinematic.IsPlaying, 20f));
            Assert.False(Field<ZuckoController>(cinematic, "zuckoController").gameObject.activeInHierarchy);
            Assert.True(Field<Transform>(cinematic, "cinematicZucko").gameObject.activeInHierarchy);
            Assert.True(Engine.RunUntil(() => subtitle.enabled && subtitle.text == "It begins.", 5f));
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TheEnd", 30f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheEndingWalksToTheCreditsAndReturnsToTheFirstHole()
        {
            StartToTitle();
            GamePrefManager.SetLastPlayedLevel(GameManager.Levels.Count - 1);
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Splash.Confirm();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TheEnd", 20f));
            Engine.Run(1f);

            InGameGui.instance.Confirm();
            Assert.True(Engine.RunUntil(() => !Splash.gameObject.activeInHierarchy, 10f));
            Engine.Run(5f);
            Mouse.current.position.SetValue(new Vector2(1900f, 540f));
            Mouse.current.leftButton.SetValue(1f);
            Engine.Step();
            Mouse.current.leftButton.SetValue(0f);

            var credits = Field<Text>(Field<EngGameCreditsText>(InGameGui.instance, "endGameCredits"), "scrollCredits");
            Assert.True(Engine.RunUntil(() => credits.text == "Thanks for playing", 200f, 0.1f));
            Assert.True(GamePrefManager.HasFinishedWholeGame());
            var artbook = Field<ArtbookPanel>(InGameGui.instance, "artbookPanel");
            Assert.True(Engine.RunUntil(() => artbook.gameObject.activeInHierarchy, 60f, 0.1f));
            Engine.Run(1f);
            InGameGui.instance.Cancel();

            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Hole01", 20f));
            Assert.Equal(0, GamePrefManager.GetLastPlayedLevel());
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
