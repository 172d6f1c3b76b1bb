using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PlayTests : GameTest
    {
        private static TheBall Ball => Object.FindObjectOfType<TheBall>();

        private static string ScoreText => Field<Text>(Field<IngameScoreText>(InGameGui.instance, "ingameScoreText"), "scoreText").text;

        // Halts the ball on the ground where it is, as a contact would.
        private static void StopBall(float x)
        {
            var body = Ball.GetComponent<Rigidbody2D>();
            Ball.transform.position = new Vector3(x, -0.2f);
            body.Sleep();
        }

        // Pulls back with the mouse from the middle of the screen by the given offset, then releases.
        private static void ShootWithMouse(Vector2 pullBack)
        {
            var middle = new Vector2(960f, 540f);
            Mouse.current.position.SetValue(middle);
            Mouse.current.leftButton.SetValue(1f);
            Engine.Run(0.5f);
            Mouse.current.position.SetValue(middle + pullBack);
            Engine.Run(0.5f);
            Mouse.current.leftButton.SetValue(0f);
            Assert.True(Engine.RunUntil(() => Ball.isMoving, 5f));
        }

        [Fact]
        public void HolingOutSavesTheScoreAndLoadsTheNextLevel()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            ShootWithMouse(new Vector2(-240f, -160f));
            Engine.Run(0.5f);

            StopBall(15f);

            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hole02", 30f));
            Assert.Equal(1, GamePrefManager.GetSceneScore("Hole01"));
            Assert.Equal(1, GamePrefManager.GetBestSceneScore("Hole01"));
            Assert.Equal(1, VeldeFen.GolfClubWasteland.GameManager.instance.GetCurrentLevelIndex());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AMouseDragShootsTheBallAndTheStrokeCounts()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var start = Ball.transform.position;

            Mouse.current.position.SetValue(new Vector2(960f, 540f));
            Mouse.current.leftButton.SetValue(1f);
            Engine.Run(0.5f);
            Mouse.current.position.SetValue(new Vector2(720f, 380f));
            Engine.Run(0.5f);
            Mouse.current.leftButton.SetValue(0f);

            Assert.True(Engine.RunUntil(() => Ball.GetComponent<Rigidbody2D>().velocity.x > 0f, 5f));
            Engine.Run(0.3f);
            Assert.True(Ball.transform.position.x > start.x);
            Assert.True(Ball.transform.position.y > start.y);

            StopBall(Ball.transform.position.x);
            Assert.True(Engine.RunUntil(() => ScoreText.Contains("<b> 1</b>"), 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AGamepadAimsWithTheStickAndShootsWithTheButton()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            var pad = InputSystem.AddDevice<Gamepad>();

            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            Engine.Run(1f);
            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            pad.buttonSouth.SetValue(1f);

            Assert.True(Engine.RunUntil(() => Ball.GetComponent<Rigidbody2D>().velocity.x > 0f, 5f));
            Assert.True(VeldeFen.GolfClubWasteland.GameManager.IsControllerInUse);
        }

        [Fact]
        public void PluggingAndUnpluggingAGamepadSwitchesThePrompts()
        {
            StartToMainMenu();
            var gamepadPrompt = Object.FindObjectsOfType<ShowHideWhenInputChange>(true).Single(p => p.name == "GamepadPrompt").gameObject;
            var mousePrompt = Object.FindObjectsOfType<ShowHideWhenInputChange>(true).Single(p => p.name == "MousePrompt").gameObject;
            Assert.True(mousePrompt.activeSelf);
            Assert.False(gamepadPrompt.activeSelf);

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
