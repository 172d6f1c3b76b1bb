/*
 * Checks how the game starts and which language it uses. Each test starts the game with
 * StartToTitle or StartToMainMenu, runs the engine, and then asserts on the active scene, the
 * singletons and fields read by name through Field<T>. The language test calls StartToTitle a
 * second time to check that the chosen language survives that start. The system-language test runs
 * Engine.Reset and deletes SaveFile between its two starts, so the second start finds no stored
 * choice.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TheGameStartsThroughTheTitleIntoTheMainMenu()
        {
            StartToTitle();

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(PreLoadScene.instance.IsSceneLoaded);
            Assert.Equal(35, GameManager.Levels.Count);
            Assert.Equal("Total score", LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel"));

            StartToMainMenu();
            Engine.Run(1f);

            // selectMode must still be inactive one second after the main menu is reached, so no
            // mode choice is shown by itself.
            Assert.False(Field<Component>(MainMenu.instance, "selectMode").gameObject.activeInHierarchy);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AChosenLanguageChangesTheTextsAndIsKeptForTheNextStart()
        {
            StartToMainMenu();
            InGameGui.instance.ShowSettinsPanel();
            Engine.Run(1f);
            var title = GameObjectText("Title");
            Assert.Equal("Settings", title.text);

            var buttons = Object.FindObjectsOfType<LanguageButton>();
            Assert.Equal(3, buttons.Length);
            // The button is picked by its English label. Single fails if no button, or more than
            // one, reads German.
            buttons.Single(b => Field<Text>(b, "label").text == "German").button.onClick.Invoke();
            Engine.Run(0.5f);

            Assert.Equal("Einstellungen", title.text);
            // The same label finds the German button again, so button labels are not translated
            // when the language changes.
            Assert.True(Field<GameObject>(buttons.Single(b => Field<Text>(b, "label").text == "German"), "selectedMark").activeSelf);

            StartToTitle();

            // German is still in effect after another start, which means the choice was stored.
            Assert.Equal(SystemLanguage.German, LocalizationManager.instance.currentLanguage);
            Assert.Equal("Gesamtpunkte", LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel"));
        }

        [Fact]
        public void TheSystemLanguageIsUsedWhenListedAndEnglishOtherwise()
        {
            Application.systemLanguage = SystemLanguage.French;
            StartToTitle();
            Assert.Equal(SystemLanguage.French, LocalizationManager.instance.currentLanguage);

            // Engine.Reset and deleting SaveFile clear the French start, so the Japanese start
            // sees no stored language.
            Engine.Reset();
            File.Delete(SaveFile);
            Application.systemLanguage = SystemLanguage.Japanese;
            StartToTitle();
            Assert.Equal(SystemLanguage.English, LocalizationManager.instance.currentLanguage);
            // The stored preference still names Japanese while the localization falls back to
            // English, so these two values can differ.
            Assert.Equal("Japanese", GamePrefManager.GetCurrentLanguage());
        }

        /// <summary>
        /// Single throws unless exactly one Text has this name, so the lookup also checks that the
        /// name is unique.
        /// </summary>
        private static Text GameObjectText(string name) => Object.FindObjectsOfType<Text>().Single(t => t.name == name);
    }
}
