using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Linq;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts from an empty engine and its own save folder.
    public abstract class GameTest : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "golf-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Engine.Reset();
            Debug.Quiet = true;
            Directory.CreateDirectory(SaveFolder);
            Application.persistentDataPath = SaveFolder;
            Application.systemLanguage = SystemLanguage.English;
        }

        protected string SaveFile => Path.Combine(SaveFolder, "savegame.sv");

        protected static T Field<T>(object target, string name) => (T)Scenes.Get(target, name);

        // Starts the game and waits on the title until "press any key" shows.
        protected static void StartToTitle()
        {
            Scenes.StartGame();
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f));
            Engine.Run(0.5f);
        }

        protected static StorySplashScreen Splash => Field<StorySplashScreen>(InGameGui.instance, "storySplashScreen");

        // Clicks a button that shows and takes clicks.
        protected static void Click(Button button)
        {
            Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " is not live");
            Player.Click(button.gameObject);
        }

        protected static void Click(string name) => Click(Object.FindObjectsOfType<Button>().Single(b => b.name == name));

        protected static TheBall Ball => Object.FindObjectOfType<TheBall>();

        // Halts the ball on the ground at x, as a contact would.
        protected static void StopBall(float x)
        {
            Ball.transform.position = new Vector3(x, -0.2f);
            Ball.GetComponent<Rigidbody2D>().Sleep();
        }

        // Pulls back with the mouse (to the lower left by default, a shot up and to the right) until the ball flies.
        protected static void ShootWithMouse(Vector2? pullBack = null)
        {
            Player.PullBack(pullBack ?? new Vector2(-240f, -160f));
            Assert.True(Engine.RunUntil(() => Ball.isMoving, 5f));
        }

        // Passes the title: any key, then the mode panel or the main menu.
        protected static void PassTitle()
        {
            Player.Press(Mouse.current.leftButton);
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<ChooseGameModePanel>() != null || Splash.gameObject.activeInHierarchy, 5f));
        }

        // Starts the game and passes the title into the main menu, in story mode if no mode was chosen.
        protected static void StartToMainMenu(string mode = "StoryMode")
        {
            StartToTitle();
            PassTitleToMainMenu(mode);
        }

        protected static void PassTitleToMainMenu(string mode = "StoryMode")
        {
            PassTitle();
            if (Object.FindObjectOfType<ChooseGameModePanel>() != null)
                Click(mode);
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
        }

        // From the main menu, plays the level the story splash shows, until the camera has panned over it.
        protected static void PlayLevelFromMenu()
        {
            var started = false;
            SceneController.LevelIntro += intro => started |= !intro;
            Splash.Confirm();
            Assert.True(Engine.RunUntil(() => started, 30f));
        }

        // Opens the level's quick menu and clicks one of its buttons: the pause menu, a reset in place, the camera.
        protected static void ClickQuickMenu(int button)
        {
            Click(InGameGui.instance.QuickMenuButtons.OpenButton);
            Click(Field<TweenFadeButtons[]>(InGameGui.instance.QuickMenuButtons, "buttons")[button].GetButton());
        }

        // Plays the first hole in challenge mode with one mouse shot until the level end screen shows.
        protected static void HoleOutInChallengeMode()
        {
            StartToMainMenu("ChallengeMode");
            PlayLevelFromMenu();
            ShootWithMouse();
            Engine.Run(0.5f);
            StopBall(15f);
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsEndScreenVisible, 20f));
        }

        protected static void OpenPauseMenu()
        {
            ClickQuickMenu(0);
            Assert.True(Engine.RunUntil(() => InGameGui.instance.IsInMenu && !Field<bool>(InGameGui.instance, "isInTransition"), 10f));
        }

        // A button of the pause menu, in IngameButtons' order.
        protected static Button PauseButton(int index) => Field<TweenFadeButtons[]>(Field<IngameButtons>(InGameGui.instance, "menuButtons"), "buttons")[index].GetButton();

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(SaveFolder, true);
        }
    }
}
