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
            Scenes.BuildFirstScene();
            Engine.Run(2f);
            GamePrefManager.SaveGame();
            Console.WriteLine("Saved to " + Path.Combine(Application.persistentDataPath, "savegame.sv"));
        }
    }
}
