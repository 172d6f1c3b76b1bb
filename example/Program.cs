using System;
using System.IO;
using UnityEngine;

namespace Example
{
    // Starts the game as the Unity player would: the first scene, then frames.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "golf-example");
            Directory.CreateDirectory(Application.persistentDataPath);
            Scenes.StartGame();
            Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f);
            Console.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", press any key at " + Time.time);
            Engine.Run(0.5f);
            UnityEngine.InputSystem.Mouse.current.leftButton.SetValue(1f);
            Engine.Run(5f);
            var modes = UnityEngine.Object.FindObjectOfType<ChooseGameModePanel>();
            Console.WriteLine("Choose a mode: " + (modes != null));
            modes?.transform.Find("StoryMode").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Engine.Run(2f);
            var splash = (StorySplashScreen)Scenes.Get(InGameGui.instance, "storySplashScreen");
            Console.WriteLine("Main menu: " + splash.gameObject.activeInHierarchy);
            splash.Confirm();
            Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<SceneController>() != null && !InGameGui.instance.IsInMenu, 40f);
            Engine.Run(20f);
            Console.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", level " + VeldeFen.GolfClubWasteland.GameManager.instance.GetCurrentLevel().Title);
            GamePrefManager.SaveGame();
            Console.WriteLine("Exceptions: " + Engine.Exceptions.Count);
            foreach (var e in Engine.Exceptions) Console.WriteLine(e);
            Console.WriteLine("Saved to " + Path.Combine(Application.persistentDataPath, "savegame.sv"));
        }
    }
}
