/*
 * Checks persistence through the game prefs. Each test restarts the game with a step so saved data
 * is loaded again, then reads values back. It covers an explicit save, a save file written by hand
 * in a binary record layout, and values set without saving. It also covers sensitivity clamping, a
 * flag that is true only on its first read, and per-scene scores where the best keeps the lowest.
 */
using System.IO;
using System.Text;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : GameTest
    {
        private static void StartGame()
        {
            Scenes.StartGame();
            Engine.Step();
        }

        [Fact]
        public void SavedValuesAreReadBackAfterAFreshStart()
        {
            StartGame();
            GamePrefManager.SetSoundVol(0.25f);
            GamePrefManager.SetBestSceneScore("Level1", 4);
            GamePrefManager.SetCurrentLanguage("German");
            GamePrefManager.SetShowTutorial(false);
            GamePrefManager.SaveGame();

            StartGame();

            Assert.Equal(0.25f, GamePrefManager.GetSoundVol());
            Assert.Equal(4, GamePrefManager.GetBestSceneScore("Level1"));
            Assert.Equal("German", GamePrefManager.GetCurrentLanguage());
            Assert.False(GamePrefManager.ShowTutorial());
        }

        [Fact]
        public void ASaveInTheBinaryRecordLayoutLoads()
        {
            var json = "{\"items\":[{\"key\":\"V01com.veldefen.golfclubwasteland.SOUND_VOL\",\"value\":\"0.5\"}]}";
            // The file is written by hand: 17 zero bytes, the byte 6, the int 1, then the JSON.
            // BinaryWriter writes the JSON as a string with a length prefix before its UTF-8
            // bytes, and its one item sets the sound volume to 0.5.
            using (var writer = new BinaryWriter(File.Create(SaveFile), Encoding.UTF8))
            {
                writer.Write(new byte[17]);
                writer.Write((byte)6);
                writer.Write(1);
                writer.Write(json);
            }

            StartGame();

            Assert.Equal(0.5f, GamePrefManager.GetSoundVol());
        }

        [Fact]
        public void QuittingSavesWhatWasNotSavedYet()
        {
            StartGame();
            // 0.9 is the starting sound volume. 0.1 is set without SaveGame, so it survives the
            // restart only if ending the running game saves it.
            Assert.Equal(0.9f, GamePrefManager.GetSoundVol());
            GamePrefManager.SetSoundVol(0.1f);

            StartGame();

            Assert.Equal(0.1f, GamePrefManager.GetSoundVol());
        }

        [Fact]
        public void SensitivityIsClampedAndWrittenBack()
        {
            StartGame();
            // The default 4/9 matches the settings slider's middle value of 5 on its 1 to 10
            // scale.
            Assert.Equal(4f / 9f, GamePrefManager.GetSensitivity(), 5);
            GamePrefManager.SetSensitivity(1.3f);
            Assert.Equal(1f, GamePrefManager.GetSensitivity(), 5);
            GamePrefManager.SetSensitivity(-0.2f);
            // The value read after setting -0.2 is kept: the test expects the restart to load 0,
            // the clamped value.
            GamePrefManager.GetSensitivity();
            GamePrefManager.SaveGame();

            StartGame();

            Assert.Equal(0f, GamePrefManager.GetSensitivity(), 5);
        }

        [Fact]
        public void TheDemoFlagIsTrueOnlyOnTheFirstRead()
        {
            StartGame();
            Assert.True(GamePrefManager.FirstTimeOnDeviceDemo());
            Assert.False(GamePrefManager.FirstTimeOnDeviceDemo());
        }

        [Fact]
        public void ScoresAreKeptPerSceneAndLowerIsBetter()
        {
            StartGame();
            // SetBestSceneScore reports whether it stored a new best: 5 is the first, 6 is worse,
            // 4 is lower. A scene with no score reads 0.
            Assert.True(GamePrefManager.SetBestSceneScore("Level1", 5));
            Assert.False(GamePrefManager.SetBestSceneScore("Level1", 6));
            Assert.True(GamePrefManager.SetBestSceneScore("Level1", 4));
            Assert.Equal(0, GamePrefManager.GetBestSceneScore("Level2"));

            GamePrefManager.SetSceneScore("Level2", 7);
            // The plain scene score keeps the last write, even after a 0.
            GamePrefManager.SetSceneScore("Level2", 0);
            GamePrefManager.SetSceneScore("Level2", 5);

            Assert.Equal(5, GamePrefManager.GetSceneScore("Level2"));
            Assert.Equal(4, GamePrefManager.GetBestSceneScore("Level1"));
        }
    }
}
