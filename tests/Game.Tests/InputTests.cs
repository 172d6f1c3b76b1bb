using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class InputTests : GameTest
    {
        private static string Selected => EventSystem.current.currentSelectedGameObject?.name;

        private static string GolferState => Field<object>(Object.FindObjectOfType<ZuckoController>(), "zuckoState").ToString();

        private int levelsStarted;

        // Starts the game, and counts the level intros that end from then on.
        private void StartAndCountLevels()
        {
            StartToTitle();
            SceneController.LevelIntro += intro => levelsStarted += intro ? 0 : 1;
        }

        [Fact]
        public void AGamepadAlonePassesTheTitleAndPlaysAHole()
        {
            StartAndCountLevels();
            var pad = InputSystem.AddDevice<Gamepad>();
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => Selected == "StoryMode", 5f));
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Engine.Run(1f);
            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => levelsStarted == 1, 30f));

            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            Engine.Run(1f);
            Assert.NotNull(Object.FindObjectOfType<ShootIndicatorNew>());
            Player.Press(pad.buttonEast);
            pad.leftStick.SetValue(Vector2.zero);
            Engine.Run(1f);
            Assert.Null(Object.FindObjectOfType<ShootIndicatorNew>());
            Assert.Equal("IDLE", GolferState);
            Player.Press(pad.startButton);
            Assert.True(Engine.RunUntil(() => Selected == "buttons0", 5f));
            Player.Press(pad.buttonEast);
            Assert.True(Engine.RunUntil(() => !InGameGui.instance.IsInMenu && !Field<bool>(InGameGui.instance, "isInTransition"), 10f));

            pad.leftStick.SetValue(new Vector2(0.6f, 0.4f));
            Engine.Run(1f);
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
            var keys = Keyboard.current;
            Player.Press(keys.enterKey);
            Assert.True(Engine.RunUntil(() => Selected == "StoryMode", 5f));
            Player.Press(keys.downArrowKey);
            Player.Press(keys.enterKey);
            Assert.True(GamePrefManager.AreSmartBallsSelected());
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            Engine.Run(1f);
            Player.Press(keys.enterKey);
            Assert.True(Engine.RunUntil(() => levelsStarted == 1, 30f));

            Player.Press(keys.escapeKey);
            Assert.True(Engine.RunUntil(() => Selected == "buttons0", 5f));
            Player.Press(keys.downArrowKey);
            Assert.Equal("buttons1", Selected);
            Player.Press(keys.rightArrowKey);
            Assert.Equal("startResetLevelButton", Selected);
            Player.Press(keys.enterKey);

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
            Player.Aim(new Vector2(-90f, -60f));
            var shortCircle = circle.localScale.x;
            var shortArrow = arrow.anchoredPosition.magnitude;
            Mouse.current.position.SetValue(new Vector2(780f, 420f));
            Engine.Run(0.5f);

            Assert.InRange(indicator.zoomFactor, 0.2f, 5f);
            Assert.InRange(shortCircle, 0.01f, circle.localScale.x - 0.01f);
            Assert.InRange(shortArrow, 1f, arrow.anchoredPosition.magnitude - 1f);
        }

        [Fact]
        public void AGamepadPluggedInOnTheLevelEndScreenLeavesItUsable()
        {
            StartToMainMenu("ChallengeMode");
            PlayLevelFromMenu();
            ShootWithMouse();
            Engine.Run(0.5f);
            StopBall(15f);
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsEndScreenVisible, 10f));

            // The mouse that played has moved, then a gamepad comes.
            Mouse.current.delta.SetValue(new Vector2(5f, 5f));
            Engine.Step();
            Mouse.current.delta.SetValue(Vector2.zero);
            Engine.Step();
            var pad = InputSystem.AddDevice<Gamepad>();
            Engine.Run(2f);
            Assert.True(InGameGui.instance.IsEndScreenVisible);
            Assert.Equal("nextLevelButton", Selected);

            Player.Press(pad.buttonSouth);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Hole02", 30f));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
