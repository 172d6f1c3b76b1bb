using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Hazards and active elements of Hole01 (a pond, a thunder cloud) and Hole02 (a switch with its door, a pipe, platforms), level and progress resets.
    public class HazardTests : GameTest
    {
        private static TheBall Ball => Object.FindObjectOfType<TheBall>();

        private static string ScoreText => Field<Text>(Field<IngameScoreText>(InGameGui.instance, "ingameScoreText"), "scoreText").text;

        private static Transform Door => Field<Transform>(Object.FindObjectOfType<SwitchDoorController>(), "door");

        // Plays the level of that index from the start of the game, in story mode.
        private static void PlayLevel(int index)
        {
            StartToTitle();
            GamePrefManager.SetLastPlayedLevel(index);
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
        }

        // A mouse drag to the lower left shoots the ball up and right, and it flies a moment.
        private static void Shoot()
        {
            Mouse.current.position.SetValue(new Vector2(960f, 540f));
            Mouse.current.leftButton.SetValue(1f);
            Engine.Run(0.5f);
            Mouse.current.position.SetValue(new Vector2(720f, 380f));
            Engine.Run(0.5f);
            Mouse.current.leftButton.SetValue(0f);
            Assert.True(Engine.RunUntil(() => Ball.isMoving, 5f));
            Engine.Run(0.3f);
        }

        // Halts the ball on the ground at x, as a contact would.
        private static void StopAt(float x)
        {
            Ball.transform.position = new Vector3(x, -0.2f);
            Ball.GetComponent<Rigidbody2D>().Sleep();
        }

        // The ball enters the trigger of the level's T, as the physics would tell it.
        private static void Hit<T>() where T : Component => Object.FindObjectOfType<T>().SendMessage("OnTriggerEnter2D", Ball.GetComponent<Collider2D>());

        private static bool Strokes(int count) => ScoreText.Contains($"<b> {count}</b>");

        [Fact]
        public void AHazardSendsTheBallBackAndTheStrokeCounts()
        {
            PlayLevel(0);
            var start = Ball.transform.position;
            Shoot();

            Hit<WaterController>();
            StopAt(4f);

            Assert.NotNull(GameObject.Find("Splash"));
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            Assert.Equal(start, Ball.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnActiveElementCarriesTheBallAndHandsControlBack()
        {
            PlayLevel(1);
            var exit = Field<Transform>(Object.FindObjectOfType<PipeControlPair>(), "exitPoint").position;
            Shoot();

            StopAt(4f);

            Assert.True(Engine.RunUntil(() => !Ball.enabled, 2f));
            Assert.True(Engine.RunUntil(() => Ball.enabled, 10f));
            Assert.True(Vector3.Distance(exit, Ball.transform.position) < 0.2f);
            Assert.True(Ball.isMoving && Strokes(0));
            Engine.Run(0.5f);
            StopAt(12f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASwitchHitByTheBallOpensItsDoor()
        {
            PlayLevel(1);
            var opened = Field<Transform>(Object.FindObjectOfType<SwitchDoorController>(), "openedPosition").position;
            Shoot();

            Hit<SwitchDoorController>();

            Assert.True(Engine.RunUntil(() => Door.position == opened, 5f));
            Assert.Equal(11, Object.FindObjectOfType<AdvanceFlyingGrid>().nodes.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALevelResetRestoresTheStart()
        {
            PlayLevel(1);
            var start = Ball.transform.position;
            var closed = Door.position;
            var platform = Field<GameObject>(Object.FindObjectOfType<ThreePlatforms>(), "FirstPlatform").transform;
            var top = platform.position;
            Shoot();
            Hit<SwitchDoorController>();
            StopAt(-6f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 20f));
            Assert.True(Door.position != closed && platform.position != top && Ball.transform.position.y < -3f);

            GameManager.instance.ReloadLevel(false);

            Assert.True(Engine.RunUntil(() => Strokes(0), 10f));
            Assert.Equal(start, Ball.transform.position);
            Assert.Equal(closed, Door.position);
            Assert.Equal(top, platform.position);
            Assert.Equal(10, Object.FindObjectOfType<AdvanceFlyingGrid>().nodes.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AProgressResetClearsTheScores()
        {
            StartToTitle();
            foreach (var level in GameManager.Levels.Take(3))
                GamePrefManager.SetSceneScore(level.FileName, 4);
            GamePrefManager.SetLastPlayedLevel(3);
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            InGameGui.instance.ShowSettinsPanel();
            Engine.Run(1f);

            Click("ResetProgress");
            Engine.Run(1f);
            Click("Confirm");

            Assert.All(GameManager.Levels.Take(3), level => Assert.Equal(0, GamePrefManager.GetSceneScore(level.FileName)));
            Assert.Equal(0, GamePrefManager.GetLastPlayedLevel());
            Assert.False(GamePrefManager.IsBallsTypeSelected());
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AFailureInIronModeWipesTheProgress()
        {
            StartToTitle();
            GamePrefManager.SetHasFinishedChallengeMode();
            foreach (var level in GameManager.Levels.Take(3))
                GamePrefManager.SetSceneScore(level.FileName, 4);
            PassTitle();
            Click(Field<Button>(Object.FindObjectOfType<ChooseGameModePanel>(), "ironModeButton"));
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
            Shoot();

            StopAt(4f);

            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            Assert.All(GameManager.Levels.Take(3), level => Assert.Equal(0, GamePrefManager.GetSceneScore(level.FileName)));
            Assert.False(GamePrefManager.IsBallsTypeSelected());
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<ChooseGameModePanel>() != null, 30f));
            Assert.Empty(Engine.Exceptions);
        }

        // The rules they rest on.

        [Fact]
        public void AnInstantHazardTakesOnlyAMovingBallAndLeavingTheCourseCountsAsAHazard()
        {
            PlayLevel(0);
            var start = Ball.transform.position;

            Hit<ThunderController>();
            Engine.Run(2f);
            Assert.True(Strokes(0));

            Shoot();
            Hit<ThunderController>();
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            Assert.Equal(start, Ball.transform.position);

            Shoot();
            StopAt(40f);
            Assert.True(Engine.RunUntil(() => Strokes(2), 5f));
            Assert.Equal(start, Ball.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASwitchTakesOnlyABallFasterThanTwoAlongItsFacingAndTheNextPressClosesTheDoor()
        {
            PlayLevel(1);
            var closed = Door.position;
            var body = Ball.GetComponent<Rigidbody2D>();
            Shoot();

            foreach (var velocity in new[] { new Vector2(1.5f, 0f), new Vector2(-5f, 0f) })
            {
                body.velocity = velocity;
                Hit<SwitchDoorController>();
            }
            Engine.Run(0.5f);
            Assert.Equal(closed, Door.position);

            body.velocity = new Vector2(5f, 0f);
            Hit<SwitchDoorController>();
            Engine.Run(2.5f);
            Assert.NotEqual(closed, Door.position);
            body.velocity = new Vector2(5f, 0f);
            Hit<SwitchDoorController>();
            Assert.True(Engine.RunUntil(() => Door.position == closed, 5f));
            Assert.Equal(10, Object.FindObjectOfType<AdvanceFlyingGrid>().nodes.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void InChallengeModeTheLastStrokeOfThePairExplodesTheBallAndRestartsTheLevelKeepingProgress()
        {
            StartToTitle();
            GamePrefManager.SetSceneScore("Hole02", 4);
            PassTitle();
            Click("ChallengeMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
            var start = Ball.transform.position;

            for (int stroke = 1; stroke <= 3; stroke++)
            {
                Shoot();
                StopAt(4f);
                Assert.True(Engine.RunUntil(() => Strokes(stroke), 5f));
            }

            Assert.True(Engine.RunUntil(() => !Ball.enabled, 5f));
            Assert.True(Engine.RunUntil(() => Strokes(0) && Ball.enabled, 10f));
            Assert.Equal(start, Ball.transform.position);
            Assert.Equal(4, GamePrefManager.GetSceneScore("Hole02"));
            Assert.True(GamePrefManager.AreSmartBallsSelected());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AShortReloadSkipsTheWalkBacksWaitAndIronModeRefusesReloads()
        {
            PlayLevel(0);
            Shoot();
            StopAt(-8f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));

            GameManager.instance.ReloadLevel(true);
            Assert.True(Engine.RunUntil(() => Strokes(0), 1.5f));

            Engine.Run(2f);
            GamePrefManager.SetIronMode();
            Shoot();
            StopAt(-8f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            GameManager.instance.ReloadLevel(true);
            Engine.Run(3f);
            Assert.True(Strokes(1));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
