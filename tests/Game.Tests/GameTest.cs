using System;
using System.IO;
using UnityEngine;
using Xunit;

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
        }

        protected string SaveFile => Path.Combine(SaveFolder, "savegame.sv");

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(SaveFolder, true);
        }
    }
}
