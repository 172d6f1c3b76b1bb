using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using VeldeFen.GolfClubWasteland;
using VeldeFen.GolfClubWasteland.Gameplay.AchievementImplementation;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class AchievementTests : GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. Both lists are
        /// reached through the type, so without this one test's unlocks would carry into the next.
        /// </summary>
        public AchievementTests()
        {
            SteamUserStats.Achievements.Clear();
            SteamUserStats.Stored.Clear();
        }

        /// <summary>
        /// This is looked up on each use rather than kept, so after StartLevel loads a scene it
        /// finds the controller that exists at that moment.
        /// </summary>
        private static SceneController Level => Object.FindObjectOfType<SceneController>();

        /// <summary>
        /// A test that calls this twice goes back through the main menu, and it treats that return
        /// as a new run of the game.
        /// </summary>
        private static void StartLevel()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
        }

        // The ball meets a prop of the level moving at that velocity, as the physics would report it.
        private static void BallMeets(string prop, Vector2 velocity, string message = "OnCollisionEnter2D")
        {
            // The velocity is set on the ball's body before the message is sent, so a handler that
            // reads the ball's speed or direction sees this value.
            var ball = Field<Collider2D>(Level, "ballCollider");
            ball.attachedRigidbody.velocity = velocity;
            // A collision message gets a Collision2D built around the ball, and a trigger message
            // gets the collider itself, matching what Unity passes to each. The cast to object
            // lets the two branches of the conditional share one type.
            GameObject.Find(prop).SendMessage(message, message.StartsWith("OnCollision") ? new Collision2D(ball) : (object)ball);
        }

        // Shoots into the hole.
        internal static void HoleOut() => Shoot(15f);

        // Shoots with the mouse, then stops the ball on the ground at x, as the contacts would.
        private static void Shoot(float x)
        {
            ShootWithMouse();
            StopBall(x);
        }

        [Fact]
        public void HolingOutUnlocksTheInHoleAchievementsOnSteamOnce()
        {
            StartLevel();
            var started = false;
            // This is set only by a LevelIntro call with intro false while Hole02 is the active
            // scene, and |= keeps it true whatever later calls pass.
            SceneController.LevelIntro += intro => started |= !intro && SceneManager.GetActiveScene().name == "Hole02";

            HoleOut();

            // RunUntil returns false if the condition did not hold within the limit, so asserting
            // it turns a hang into a failure.
            Assert.True(Engine.RunUntil(() => started, 60f));
            Assert.Equal(new[] { "FirstHole", "FirstPar" }, SteamUserStats.Stored);
            // Clearing the list here means the check below covers only what the second hole sends:
            // FirstHole and FirstPar are not sent again on Hole02.
            SteamUserStats.Achievements.Clear();
            HoleOut();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Hole03", 60f));
            Assert.Empty(SteamUserStats.Achievements);
        }

        [Fact]
        public void HittingTheBarUnlocksItsAchievementOnSteam()
        {
            StartLevel();

            BallMeets("CrossBar", new Vector2(8f, 2f));

            Assert.Equal(new[] { "HittingTheBar" }, SteamUserStats.Stored);
            // The same hit also marks the ball's shot as lucky.
            Assert.True(Field<TheBall>(Level, "ball").isLuckyShot);
        }

        [Fact]
        public void AnUnlockIsKeptForTheNextRunAndNotSentAgain()
        {
            StartLevel();
            BallMeets("CrossBar", new Vector2(8f, 2f));
            SteamUserStats.Achievements.Clear();

            StartLevel();
            BallMeets("CrossBar", new Vector2(8f, 2f));

            // The second run sends nothing, yet the manager still reports the task as completed,
            // so the unlock outlived the restart.
            Assert.Empty(SteamUserStats.Achievements);
            Assert.True(AchievementManager.instance.IsTaskCompleted(AchievementManager.AchievementID.HittingTheBar));
        }

        [Fact]
        public void SetsOfPropsUnlockOnceAllAreHitAndTheHoopFromAbove()
        {
            StartLevel();
            // This exit moves upward, with y = 3, so it does not count as coming from above; the
            // later exit with y = -3 does.
            BallMeets("Hoop", new Vector2(1f, 3f), "OnTriggerExit2D");
            BallMeets("SaleSign0", new Vector2(5f, 0f));
            BallMeets("SaleSign1", new Vector2(-5f, 0f));
            // Hitting SaleSign0 a second time adds nothing, and the set stays short of SaleSign2.
            BallMeets("SaleSign0", new Vector2(5f, 0f));
            // Spine0 met at speed 3 does not count: only its later hit at 6 completes
            // BreaksSpines. Spine1 counts at speed 6 moving left.
            BallMeets("Spine0", new Vector2(3f, 0f), "OnTriggerEnter2D");
            BallMeets("Spine1", new Vector2(-6f, 0f), "OnTriggerEnter2D");
            Assert.Empty(SteamUserStats.Stored);

            BallMeets("Hoop", new Vector2(1f, -3f), "OnTriggerExit2D");
            BallMeets("SaleSign2", new Vector2(5f, 0f));
            BallMeets("Spine0", new Vector2(6f, 0f), "OnTriggerEnter2D");

            // Each set unlocks on its completing hit, so the names follow the order of those hits.
            Assert.Equal(new[] { "BasketBall", "HitAllSigns", "BreaksSpines" }, SteamUserStats.Stored);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SwitchesUnlockWhenPressedFastAlongTheirFacing()
        {
            StartLevel();
            // SecretRoomSwitch is met too slowly (1) and then against its facing (-3).
            // BarrelSwitch gets two presses at +3 here and unlocks only on the third.
            BallMeets("SecretRoomSwitch", new Vector2(1f, 0f), "OnTriggerEnter2D");
            BallMeets("SecretRoomSwitch", new Vector2(-3f, 0f), "OnTriggerEnter2D");
            BallMeets("BarrelSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");
            BallMeets("BarrelSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");
            Assert.Empty(SteamUserStats.Stored);

            BallMeets("SecretRoomSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");
            BallMeets("BarrelSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");

            Assert.Equal(new[] { "SecretBasement", "ButtonHitBarrels" }, SteamUserStats.Stored);
            // The switches also mark the ball as extra unlucky.
            Assert.True(Field<TheBall>(Level, "ball").IsExtraUnlucky);
            Engine.Run(3f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ParsAndHolesInOneOverTheLevelsUnlockTheirSteps()
        {
            StartToTitle();
            var levels = GameManager.Levels;
            // Writing two over par on the first level, with the second argument true, stores
            // nothing.
            GameManager.instance.TryToWriteScore(levels[0].Pair + 2, true);
            Assert.Empty(SteamUserStats.Stored);
            // Levels 1 to 3 get exactly their par, level 4 gets one over and level 5 gets -100,
            // all written straight to the preferences.
            for (int i = 1; i < 4; i++)
                GamePrefManager.SetSceneScore(levels[i].FileName, levels[i].Pair);
            GamePrefManager.SetSceneScore(levels[4].FileName, levels[4].Pair + 1);
            GamePrefManager.SetSceneScore(levels[5].FileName, -100);

            GameManager.instance.TryToWriteScore(1, false);
            Assert.Equal(new[] { "FirstHole", "FirstPar" }, SteamUserStats.Stored);

            // After holes in one on levels 6 and 7, the next write adds HoleInOneX and then Par5
            // after the earlier names.
            GamePrefManager.SetSceneScore(levels[6].FileName, 1);
            GamePrefManager.SetSceneScore(levels[7].FileName, 1);
            GameManager.instance.TryToWriteScore(1, false);

            Assert.Equal(new[] { "FirstHole", "FirstPar", "HoleInOneX", "Par5" }, SteamUserStats.Stored);
        }

        [Fact]
        public void TheGolferIdlingInTheZoneForFiveSecondsUnlocksStandingAround()
        {
            StartLevel();
            Shoot(-5f);
            var golfer = Field<ZuckoController>(Level, "player");
            // The ball stops at x -5 and the golfer walks to it, so the idle time counts from his
            // arrival.
            Assert.True(Engine.RunUntil(() => Mathf.Abs(golfer.GetPosition().x + 5f) < 0.01f, 10f));

            // Four more seconds are not enough and seven are, which brackets the five seconds in
            // the test's name.
            Engine.Run(4f);
            Assert.Empty(SteamUserStats.Stored);
            Engine.Run(3f);

            Assert.Equal(new[] { "StandingAround" }, SteamUserStats.Stored);
        }

        [Fact]
        public void FeedingEachAnimalOnceOverRunsUnlocksAnimalLover()
        {
            StartToTitle();
            AnimalLover.Feed(AnimalLover.Animal.COW);
            AnimalLover.Feed(AnimalLover.Animal.SQUIRREL);
            // The set of fed animals survives StartToTitle. The cow and squirrel from the first
            // run plus Ursula complete it, and feeding the cow again adds nothing.
            StartToTitle();
            AnimalLover.Feed(AnimalLover.Animal.COW);
            Assert.Empty(SteamUserStats.Stored);

            AnimalLover.Feed(AnimalLover.Animal.URSULA);

            Assert.Equal(new[] { "AnimalLover" }, SteamUserStats.Stored);
        }
    }
}
