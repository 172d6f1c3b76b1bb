using Steamworks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class AchievementTests : GameTest
    {
        public AchievementTests()
        {
            SteamUserStats.Achievements.Clear();
            SteamUserStats.Stored.Clear();
        }

        private static SceneController Level => Object.FindObjectOfType<SceneController>();

        private static void StartLevel()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
        }

        // The ball meets a prop of the level moving at that velocity, as the physics would report it.
        private static void BallMeets(string prop, Vector2 velocity, string message = "OnCollisionEnter2D")
        {
            var ball = Field<Collider2D>(Level, "ballCollider");
            ball.attachedRigidbody.velocity = velocity;
            GameObject.Find(prop).SendMessage(message, message.StartsWith("OnCollision") ? new Collision2D(ball) : (object)ball);
        }

        [Fact]
        public void HittingTheBarUnlocksItsAchievementOnSteam()
        {
            StartLevel();

            BallMeets("CrossBar", new Vector2(8f, 2f));

            Assert.Equal(new[] { "HittingTheBar" }, SteamUserStats.Stored);
            Assert.True(Field<TheBall>(Level, "ball").isLuckyShot);
        }

        [Fact]
        public void AnUnlockIsKeptAndSentOnlyOnce()
        {
            StartLevel();
            BallMeets("CrossBar", new Vector2(8f, 2f));
            SteamUserStats.Achievements.Clear();
            BallMeets("CrossBar", new Vector2(8f, 2f));
            Assert.Empty(SteamUserStats.Achievements);

            StartLevel();
            BallMeets("CrossBar", new Vector2(8f, 2f));

            Assert.Empty(SteamUserStats.Achievements);
            Assert.True(AchievementManager.instance.IsTaskCompleted(AchievementManager.AchievementID.HittingTheBar));
        }

        [Fact]
        public void SetsOfPropsUnlockOnceAllAreHitAndTheHoopFromAbove()
        {
            StartLevel();
            BallMeets("Hoop", new Vector2(1f, 3f), "OnTriggerExit2D");
            BallMeets("SaleSign0", new Vector2(5f, 0f));
            BallMeets("SaleSign1", new Vector2(-5f, 0f));
            BallMeets("SaleSign0", new Vector2(5f, 0f));
            BallMeets("Spine0", new Vector2(3f, 0f), "OnTriggerEnter2D");
            BallMeets("Spine1", new Vector2(-6f, 0f), "OnTriggerEnter2D");
            Assert.Empty(SteamUserStats.Stored);

            BallMeets("Hoop", new Vector2(1f, -3f), "OnTriggerExit2D");
            BallMeets("SaleSign2", new Vector2(5f, 0f));
            BallMeets("Spine0", new Vector2(6f, 0f), "OnTriggerEnter2D");

            Assert.Equal(new[] { "BasketBall", "HitAllSigns", "BreaksSpines" }, SteamUserStats.Stored);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SwitchesUnlockWhenPressedFastAlongTheirFacing()
        {
            StartLevel();
            BallMeets("SecretRoomSwitch", new Vector2(1f, 0f), "OnTriggerEnter2D");
            BallMeets("SecretRoomSwitch", new Vector2(-3f, 0f), "OnTriggerEnter2D");
            BallMeets("BarrelSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");
            BallMeets("BarrelSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");
            Assert.Empty(SteamUserStats.Stored);

            BallMeets("SecretRoomSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");
            BallMeets("BarrelSwitch", new Vector2(3f, 0f), "OnTriggerEnter2D");

            Assert.Equal(new[] { "SecretBasement", "ButtonHitBarrels" }, SteamUserStats.Stored);
            Assert.True(Field<TheBall>(Level, "ball").IsExtraUnlucky);
            Engine.Run(3f);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
