/*
 * Drives the game end to end through the GameTest helpers. Each test starts the game to a menu and
 * usually enters a level. It then feeds mouse, gamepad or touch input and advances engine time
 * with Run, RunUntil or Step. Finally it checks the scene, the golfer, the saved scores, recorded
 * analytics events or FMOD sound instances. RunUntil returns whether its condition became true
 * within the time limit, so it is wrapped in Assert.True. Many tests end by requiring that no
 * exception was logged while the engine ran.
 */
using Example;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PlayTests : GameTest
    {
        /// <summary>
        /// Reads the score label nested two levels inside the in-game GUI; the stroke-count test
        /// searches its rich text.
        /// </summary>
        private static string ScoreText => Field<Text>(Field<IngameScoreText>(InGameGui.instance, "ingameScoreText"), "scoreText").text;

        [Fact]
        public void HolingOutSavesTheScoreAndLoadsTheNextLevel()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            ShootWithMouse(new Vector2(-240f, -160f));
            Engine.Run(0.5f);

            StopBall(15f);
            // The hole trigger is raised by hand with the hole's own collider, so the test does
            // not depend on the stopped ball physically reaching the cup.
            Ball.SendMessage("OnTriggerEnter2D", GameObject.Find("Hole").GetComponent<Collider2D>());
            // Passes if any live FMOD instance is the hole-out event and is already playing at
            // this point; a stopped or merely created instance does not count.
            Assert.Contains(RuntimeManager.Instances, sound =>
            {
                sound.getDescription(out var description);
                description.getPath(out var path);
                sound.getPlaybackState(out var state);
                return path == "event:/Zucko/Golfer_Ball_In_Hole" && state == PLAYBACK_STATE.PLAYING;
            });

            // Loading the second hole shows the level advanced; the saved current and best scores
            // of 1 are the single shot taken.
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hole02", 30f));
            Assert.Equal(1, GamePrefManager.GetSceneScore("Hole01"));
            Assert.Equal(1, GamePrefManager.GetBestSceneScore("Hole01"));
            Assert.Equal(1, VeldeFen.GolfClubWasteland.GameManager.instance.GetCurrentLevelIndex());
            // Holing out in one stroke is expected to raise the wiki notification.
            Assert.Equal("New wiki entry unlocked", Field<string>(Field<BallNotification>(InGameGui.instance, "ballNotification"), "message"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LosingAndRegainingFocusReportsTheLeaveAndTheReturn()
        {
            StartToMainMenu();
            // The first-time flag must already be cleared once the menu is reached. The event list
            // is then emptied so only the two focus changes below are counted.
            Assert.False(Field<bool>(VeldeFen.GolfClubWasteland.GameManager.instance, "firstTime"));
            UnityEngine.Analytics.Analytics.SentEvents.Clear();

            Engine.Focus(false);
            Engine.Run(1f);
            Engine.Focus(true);

            // One event per focus change, in order: losing focus sends leave = true, regaining it
            // sends leave = false.
            Assert.Equal(new object[] { true, false }, UnityEngine.Analytics.Analytics.SentEvents.Select(e => e.parameters["leave"]));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Three stop positions on either side of the start, including one near -15; the test name
        /// covers both ways of reaching them.
        /// </summary>
        [Theory]
        [InlineData(-10f)]
        [InlineData(8f)]
        [InlineData(-14.8f)]
        public void TheGolferWalksOrFliesToTheStoppedBall(float ballX)
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var golfer = Object.FindObjectOfType<ZuckoController>();
            ShootWithMouse(new Vector2(-240f, -160f));
            Engine.Run(0.3f);

            StopBall(ballX);

            // The golfer must first leave IDLE for MOVING and then settle back to IDLE. Its final
            // x must lie within 2 units of the ball, e.g. 6 to 10 for ballX = 8, and the animation
            // speed must be back to 1.
            Assert.True(Engine.RunUntil(() => Field<object>(golfer, "zuckoState").ToString() == "MOVING", 5f));
            Assert.True(Engine.RunUntil(() => Field<object>(golfer, "zuckoState").ToString() == "IDLE", 30f));
            Assert.InRange(golfer.transform.position.x, ballX - 2f, ballX + 2f);
            Assert.Equal(1f, Field<ZuckoAnimationController>(golfer, "animationController").spineAnimationState.TimeScale);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AFlightAskedForInFlightReplacesTheFirstAndLandsOnce()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var flying = Object.FindObjectOfType<FlyingController>();
            var landings = new List<Vector3>();

            // The first flight has no landing callback, so any entry in landings comes from the
            // second one.
            flying.FlyTo(new Vector2(5f, -0.2f), null, null);
            Engine.Run(1.5f);
            // Issued 1.5 s into the first flight, this one replaces it; the callback records where
            // the golfer is when it lands.
            flying.FlyTo(new Vector2(-10f, -0.2f), null, () => landings.Add(flying.transform.position));

            Assert.True(Engine.RunUntil(() => landings.Count > 0, 30f));
            // Ten more seconds give a late or repeated landing time to show up; the list must
            // still hold exactly one landing, at the second target.
            Engine.Run(10f);
            Assert.Equal(new[] { new Vector3(-10f, -0.2f) }, landings);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheCameraPansFromTheHoleToTheBallThenFollowsTheShotWithinTheBounds()
        {
            StartToMainMenu();
            var started = false;
            // The handler runs for each intro event; |= makes started latch true on the first call
            // with intro false and stay true.
            SceneController.LevelIntro += intro => started |= !intro;
            Splash.Confirm();
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<SceneController>() != null, 10f));
            // One short run lets the level's camera take its starting position before it is
            // sampled.
            Engine.Run(0.1f);
            var camera = Camera.main.transform;
            var atStart = camera.position;

            Assert.True(Engine.RunUntil(() => started, 30f));
            var afterPan = camera.position;
            // The intro pan must end lower and further left than it started, and inside the ±30
            // bounds.
            Assert.True(afterPan.y < atStart.y);
            Assert.True(afterPan.x < atStart.x);
            Assert.InRange(afterPan.x, -30f, 30f);

            ShootWithMouse(new Vector2(-240f, -160f));
            Engine.Run(1.5f);
            // The shot travels to the right, so a following camera ends right of where the pan
            // stopped while staying inside the same bounds.
            Assert.True(camera.position.x > afterPan.x);
            Assert.InRange(camera.position.x, -30f, 30f);
        }

        [Fact]
        public void AShortPullCancelsTheAimAndALongerOneShootsHarder()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var golfer = Object.FindObjectOfType<ZuckoController>();
            // A pull of (-10, -5) is too short to shoot: after a second the ball has not moved and
            // the golfer is still idle.
            Player.PullBack(new Vector2(-10f, -5f));
            Engine.Run(1f);
            Assert.False(Ball.isMoving);
            Assert.Equal("IDLE", Field<object>(golfer, "zuckoState").ToString());

            // Both real shots pull in the same direction, (-120, -60) and (-300, -150), and differ
            // only in length. Each speed is read right after its shot.
            ShootWithMouse(new Vector2(-120f, -60f));
            var soft = Ball.GetComponent<Rigidbody2D>().velocity.magnitude;
            StopBall(-15f);
            // The second shot waits until the golfer is idle again after the ball is stopped.
            Assert.True(Engine.RunUntil(() => Field<object>(golfer, "zuckoState").ToString() == "IDLE", 10f));
            ShootWithMouse(new Vector2(-300f, -150f));

            Assert.True(Ball.GetComponent<Rigidbody2D>().velocity.magnitude > soft);
        }

        [Fact]
        public void InChallengeModeTheLevelEndScreenLeadsToTheNextLevel()
        {
            // Challenge mode is chosen from the title screen, and its splash must appear before a
            // level is played.
            StartToTitle();
            PassTitle();
            Click("ChallengeMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
            ShootWithMouse(new Vector2(-240f, -160f));
            Engine.Run(0.5f);

            StopBall(15f);

            // Stopping the ball at x = 15 must bring up the level-end screen. The test then clicks
            // its next-level button and expects Hole02 to load.
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsEndScreenVisible, 10f));
            var endScreen = Field<LevelEndScreen>(InGameGui.instance, "levelEndScreen");
            Click(Field<Button>(endScreen, "nextLevelButton"));
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hole02", 30f));
            Assert.Equal(1, GamePrefManager.GetBestSceneScore("Hole01"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AMouseDragShootsTheBallAndTheStrokeCounts()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var start = Ball.transform.position;

            // Pulling down and to the left sends the ball right and up, checked first by its
            // velocity and then by its position after 0.3 s.
            Player.PullBack(new Vector2(-240f, -160f));

            Assert.True(Engine.RunUntil(() => Ball.GetComponent<Rigidbody2D>().velocity.x > 0f, 5f));
            Engine.Run(0.3f);
            Assert.True(Ball.transform.position.x > start.x);
            Assert.True(Ball.transform.position.y > start.y);

            StopBall(Ball.transform.position.x);
            // The score label shows the stroke count in bold rich text; after one shot it contains
            // " 1".
            Assert.True(Engine.RunUntil(() => ScoreText.Contains("<b> 1</b>"), 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AGamepadAimsWithTheStickAndShootsWithTheButton()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            // A fresh gamepad is added for this test. The stick is set once, and then set again in
            // the same step as the south button press.
            var pad = InputSystem.AddDevice<Gamepad>();

            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            Engine.Run(1f);
            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            pad.buttonSouth.SetValue(1f);

            Assert.True(Engine.RunUntil(() => Ball.GetComponent<Rigidbody2D>().velocity.x > 0f, 5f));
            // Using the pad is expected to mark the controller as the input in use.
            Assert.True(VeldeFen.GolfClubWasteland.GameManager.IsControllerInUse);
        }

        [Fact]
        public void AFingerHeldThenPulledBackShootsTheBall()
        {
            StartToMainMenu();
            // Touch support is switched on before the level loads.
            Input.touchSupported = true;
            PlayLevelFromMenu();
            var start = new Vector2(960f, 540f);
            // The pull offset matches the mouse tests' (-240, -160), giving a release point of
            // (720, 380).
            var pulled = start + new Vector2(-240f, -160f);

            // A touch that begins and is then cancelled must be handled without throwing, before
            // the real gesture starts.
            Input.SetTouches(new Touch { position = start, phase = TouchPhase.Began });
            Engine.Step();
            Input.SetTouches(new Touch { position = start, phase = TouchPhase.Canceled });
            Engine.Step();
            Input.SetTouches();
            Engine.Run(0.5f);
            Assert.Empty(Engine.Exceptions);

            Input.SetTouches(new Touch { position = start, phase = TouchPhase.Began });
            Engine.Step();
            // The finger is held still for half a second before moving, then released at the
            // pulled point. Clearing touches afterwards leaves no finger down.
            Input.SetTouches(new Touch { position = start, phase = TouchPhase.Stationary });
            Engine.Run(0.5f);
            Input.SetTouches(new Touch { position = pulled, phase = TouchPhase.Moved });
            Engine.Run(0.3f);
            Input.SetTouches(new Touch { position = pulled, phase = TouchPhase.Ended });
            Engine.Step();
            Input.SetTouches();

            Assert.True(Engine.RunUntil(() => Ball.GetComponent<Rigidbody2D>().velocity.x > 0f, 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PluggingAndUnpluggingAGamepadSwitchesThePrompts()
        {
            StartToMainMenu();
            // FindObjectsOfType(true) also returns inactive objects, such as the hidden prompt.
            // Single fails unless exactly one prompt has each name.
            var gamepadPrompt = Object.FindObjectsOfType<ShowHideWhenInputChange>(true).Single(p => p.name == "GamepadPrompt").gameObject;
            var mousePrompt = Object.FindObjectsOfType<ShowHideWhenInputChange>(true).Single(p => p.name == "MousePrompt").gameObject;
            Assert.True(mousePrompt.activeSelf);
            Assert.False(gamepadPrompt.activeSelf);

            // Adding a pad swaps the prompts and hides the cursor; raising a Removed change for it
            // swaps them back and shows the cursor.
            var pad = InputSystem.AddDevice<Gamepad>();
            Engine.Run(0.2f);
            Assert.True(gamepadPrompt.activeSelf);
            Assert.False(mousePrompt.activeSelf);
            Assert.False(Cursor.visible);

            InputSystem.RaiseDeviceChange(pad, InputDeviceChange.Removed);
            Engine.Run(0.2f);
            Assert.True(mousePrompt.activeSelf);
            Assert.True(Cursor.visible);
        }
    }
}
