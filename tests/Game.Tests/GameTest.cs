using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.InputSystem;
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

        // Starts the game and passes the title into the main menu.
        protected static void StartToMainMenu()
        {
            StartToTitle();
            Mouse.current.leftButton.SetValue(1f);
            Assert.True(Engine.RunUntil(() => Field<Component>(InGameGui.instance, "storySplashScreen").gameObject.activeInHierarchy, 5f));
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(SaveFolder, true);
        }
    }
}
