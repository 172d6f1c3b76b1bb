/*
 * Checks the settings, profile and graphics panels and the subtitle reader. Named, Toggle and
 * Effect each look up a single component or post-processing setting by name, failing if there is
 * none or more than one. Some tests change settings through panel sliders and buttons, then
 * restart to the title or a level to check the values were saved and applied. Others swipe the
 * settings and profile pages and their lists with mouse drags and read where they settle.
 */
using System.Linq;
using Belbelia;
using Example;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using VeldeFen.Subtitles;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SettingsTests : GameTest
    {
        private static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>().Single(c => c.name == name);

        /// <summary>
        /// Invokes the button's click event directly instead of clicking it through input.
        /// </summary>
        private static void Toggle(string name) => Named<ToggleButton>(name).GetComponent<Button>().onClick.Invoke();

        private static SettingsPanel OpenSettings()
        {
            StartToMainMenu();
            InGameGui.instance.ShowSettinsPanel();
            // The panel is given a second to open before its parts are used.
            Engine.Run(1f);
            return Field<SettingsPanel>(InGameGui.instance, "settingsPanel");
        }

        [Fact]
        public void ChangedSettingsAreAppliedAndKeptForTheNextStart()
        {
            var settings = OpenSettings();
            Field<Slider>(Named<ScaleButtonSound>("SoundVolume"), "slider").value = 0.4f;
            Field<Slider>(Named<ScaleButtonSound>("RadioVolume"), "slider").value = 0.2f;
            // The sensitivity slider runs from 1 to 10, so 10 is saved as 1, as checked after the
            // restart.
            Field<Slider>(Named<ScaleButtonSensitivity>("Sensitivity"), "slider").value = 10f;
            Named<RadioButton>("Radio").GetComponent<Button>().onClick.Invoke();
            Toggle("InvertedControls");
            Toggle("Subtitles");
            Toggle("WindowsMode");
            Assert.True(Screen.fullScreen == GamePrefManager.IsWindowsMode());
            RuntimeManager.GetBus("bus:/Main Audio").getVolume(out var volume);
            // The sound slider sets the FMOD main bus volume, and the radio slider sets the
            // radio's own volume.
            Assert.Equal(0.4f, volume);
            Assert.Equal(0.2f, Field<float>(Radio.instance, "radioVolume"));
            Assert.False(Radio.instance.RadioEnabled);
            Assert.False(GamePrefManager.AreControlsInverted());
            Assert.False(Field<SubtitlePlayer>(Radio.instance, "subtitlePlayer").enabled);
            Click(Field<Button>(settings, "exitButt"));
            Engine.Run(1f);

            // A fresh start to the title must read back every value set above.
            StartToTitle();

            Assert.Equal(0.4f, GamePrefManager.GetSoundVol());
            Assert.Equal(1f, GamePrefManager.GetSensitivity());
            Assert.False(GamePrefManager.AreControlsInverted());
            Assert.False(GamePrefManager.AreSubtitlesOn());
            Assert.Equal(0.2f, GamePrefManager.GetRadioVol());
            Assert.False(Radio.instance.RadioEnabled);
        }

        [Fact]
        public void ResettingTheProgressFromTheSettingsSetsTheTutorialAsChosen()
        {
            OpenSettings();
            GamePrefManager.SetSceneScore("Hole01", 4);
            // The reset must be confirmed, and three seconds let it finish before the restart.
            Click("ResetProgress");
            Engine.Run(1f);
            Click("Confirm");
            Engine.Run(3f);

            StartToTitle();

            Assert.False(GamePrefManager.ShowTutorial());
            Assert.Equal(0, GamePrefManager.GetSceneScore("Hole01"));
        }

        [Fact]
        public void AGraphicsEffectSwitchedOffInALevelStaysOffInTheNextRun()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            // Bloom starts on in the level. Switching it off in the settings must be saved, so
            // after a fresh run it stays off while the vignette is still on.
            Assert.True(Effect("Bloom"));
            InGameGui.instance.ShowSettinsPanel();
            Engine.Run(1f);
            Toggle("Bloom");
            Assert.False(Effect("Bloom"));
            Click(Field<Button>(Field<SettingsPanel>(InGameGui.instance, "settingsPanel"), "exitButt"));
            Engine.Run(1f);

            StartToMainMenu();
            PlayLevelFromMenu();

            Assert.False(GamePrefManager.GetBloomEnabled());
            Assert.False(Effect("Bloom"));
            Assert.True(Effect("Vignette"));
        }

        [Fact]
        public void ThePlatformDefaultsApplyUntilAChoiceIsSavedAndUnavailableEffectsStayOff()
        {
            StartToMainMenu();
            var manager = GraphicSettingsManager.instance;
            // The PC defaults are replaced before any level loads, and the vignette option is
            // marked unavailable in the same list the manager reads.
            Scenes.Set(manager, "pcGraphicDefaultValues", new GraphicDefaultValues { bloom = false, vignette = true, chromaticAberration = true, colorGradient = true, grainEffect = true, particleSystem = true });
            var options = Field<PlatformGraphicOptions>(manager, "pcGraphicOptions").options;
            options[options.FindIndex(o => o.effect == GraphicEffect.Vignette)] = new GraphicOption { effect = GraphicEffect.Vignette, enabled = false };
            PlayLevelFromMenu();

            // Playing a level saves the defaults. The vignette preference stays on, but the effect
            // is off because its option is unavailable, while colour grading follows its default.
            Assert.True(GamePrefManager.HasAnyGraphicSettingSaved());
            Assert.False(GamePrefManager.GetBloomEnabled());
            Assert.False(Effect("Bloom"));
            Assert.True(GamePrefManager.GetVignetteEffectEnabled());
            Assert.False(Effect("Vignette"));
            Assert.True(Effect("ColorGrading"));

            // Changing the preference and calling SetUpLevelGraphics again applies it without
            // reloading the level.
            GamePrefManager.ToggleBloom(true);
            manager.SetUpLevelGraphics();
            Assert.True(Effect("Bloom"));

            // Once the option is available again, the vignette toggle becomes usable and its
            // enable label is shown.
            options[options.FindIndex(o => o.effect == GraphicEffect.Vignette)] = new GraphicOption { effect = GraphicEffect.Vignette, enabled = true };
            manager.SetUpLevelGraphics();
            var vignette = Field<ToggleButton>(manager, "vignetteComponent");
            Assert.True(vignette.GetComponent<Button>().interactable);
            Assert.True(Field<Text>(vignette, "enableText").gameObject.activeSelf);
        }

        /// <summary>
        /// The volume's profile holds instantiated copies of the settings, and Unity suffixes their
        /// names with "(Clone)".
        /// </summary>
        private static bool Effect(string name) => Object.FindObjectOfType<PostProcessVolume>().profile.settings.Single(s => s.name == name + "(Clone)").active;

        [Fact]
        public void TheProfileListsTheScoresOfEachLevelAndTheTotal()
        {
            StartToMainMenu();
            GamePrefManager.SetSceneScore("Hole01", 5);
            GamePrefManager.SetSceneScore("Hole02", 3);
            InGameGui.instance.ShowProfilePanel();
            Engine.Run(1f);

            // Only active list elements are taken; each row joins the level name and its score
            // text.
            var rows = Object.FindObjectsOfType<HighScoreListElement>().Where(e => e.gameObject.activeInHierarchy).Select(e => Field<Text>(e, "levelName").text + " " + Field<Text>(e, "score").text).ToList();
            Assert.Equal(35, rows.Count);
            // Scores are shown as offsets: 5 on Hole01 as +2, 3 on Hole02 as -1, and a hole with
            // no score as "-". The total is their sum, +1.
            Assert.Equal(new[] { "1. Hole 1 +2", "2. Hole 2 -1", "3. Hole 3 -" }, rows.Take(3));
            Assert.Equal("Total score   <size=38><b>+1</b></size>", Field<Text>(Named<SettingsHighScore>("HighScore"), "totalScore").text);
        }

        /// <summary>
        /// Two drag points 700 pixels apart on one horizontal line. Right to Left swipes forward a
        /// page, and Left to Right swipes back.
        /// </summary>
        private static readonly Vector2 Right = new Vector2(1300f, 540f), Left = new Vector2(600f, 540f);

        // From a level, opens a panel of the pause menu (2 the settings, 3 the profile) and gives its horizontal scroll.
        private static SettingsHorizontalScroll OpenFromPauseMenu(int button, string panel)
        {
            Click(PauseButton(button));
            Engine.Run(1f);
            return Field<SettingsHorizontalScroll>(Field<Component>(InGameGui.instance, panel), "horizontalScroll");
        }

        private static void Swipe(Vector2 from, Vector2 to)
        {
            Player.Drag(from, to);
            // Two seconds let the scroll come to rest after the drag.
            Engine.Run(2f);
        }

        [Fact]
        public void TheSettingsAndTheProfilePagesAreSwiped()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            OpenPauseMenu();
            var settings = OpenFromPauseMenu(2, "settingsPanel");
            // Each forward swipe moves one page of 1200 units. The third swipe is already on the
            // last page and stays there, so the pages are 1, 2, 2 and the content x is -1200,
            // -2400, -2400.
            foreach (var page in new[] { 1, 2, 2 })
            {
                Swipe(Right, Left);
                Assert.Equal(page, settings.CalculateNearestToMiddle());
                Assert.Equal(-1200f * page, settings.GetContentPos().x, 1);
            }
            Swipe(Left, Right);
            // Swiping back from the last page lands on page 1.
            Assert.Equal(1, settings.CalculateNearestToMiddle());
            Click(Field<Button>(Field<SettingsPanel>(InGameGui.instance, "settingsPanel"), "exitButt"));
            Engine.Run(1f);

            var profile = OpenFromPauseMenu(3, "profilePanel");
            Swipe(Right, Left);
            Assert.Equal(1, profile.CalculateNearestToMiddle());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheProfilesListsAreDraggedUpAndItsPagesSideways()
        {
            StartToMainMenu();
            PlayLevelFromMenu();
            OpenPauseMenu();
            var profile = OpenFromPauseMenu(3, "profilePanel");
            RectTransform List(string page) => Field<RectTransform>(Field<VerticalScroll>(Named<SettingsHorizontalScrollElement>(page), "verticalScroll"), "content");
            var scores = List("HighScore");
            Swipe(new Vector2(960f, 300f), new Vector2(960f, 700f));
            // The expected position is 35 × 80 − 800 = 2000, and the sideways swipe below must
            // leave it unchanged.
            Assert.Equal(35 * 80f - 800f, scores.anchoredPosition.y, 1);

            Swipe(Right, Left);
            Assert.Equal(1, profile.CalculateNearestToMiddle());
            Assert.Equal(35 * 80f - 800f, scores.anchoredPosition.y, 1);
            var credits = List("Credits");
            // Without a settling run, this drag alone must already move the credits list by at
            // least the 400 pixels dragged.
            Player.Drag(new Vector2(960f, 300f), new Vector2(960f, 700f));
            Assert.True(credits.anchoredPosition.y >= 400f);

            // With the scroll's rect made 4000 tall, a second drag must leave the credits at 0.
            Field<RectTransform>(Field<VerticalScroll>(Named<SettingsHorizontalScrollElement>("Credits"), "verticalScroll"), "rectTransform").sizeDelta = new Vector2(1200f, 4000f);
            Swipe(new Vector2(960f, 300f), new Vector2(960f, 700f));
            Assert.Equal(0f, credits.anchoredPosition.y, 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSensitivitySliderRunsFromOneToTenAndSavesAFraction()
        {
            OpenSettings();
            var scale = Named<ScaleButtonSensitivity>("Sensitivity");
            var slider = Field<Slider>(scale, "slider");
            // The slider's 1 to 10 maps to a saved fraction (value − 1) / 9 and a label of value ×
            // 10 percent. So 5 gives 4/9 and 50%, 1 gives 0 and 10%, and 7 gives 6/9 = 2/3 and
            // 70%.
            Assert.Equal(5f, slider.value, 4);
            Assert.Equal("50%", Field<Text>(scale, "percentage").text);

            slider.value = 1f;
            Assert.Equal(0f, GamePrefManager.GetSensitivity());
            Assert.Equal("10%", Field<Text>(scale, "percentage").text);
            slider.value = 7f;
            Assert.Equal(2f / 3f, GamePrefManager.GetSensitivity(), 4);
            Assert.Equal("70%", Field<Text>(scale, "percentage").text);
        }

        [Fact]
        public void SubtitlesGiveTheLineDueAtATime()
        {
            var subtitle = new Subtitle();
            subtitle.SetSubtitlesSource(Scenes.LoadAsset<TextAsset>("Subtitles/EnglishEpisode1"));

            var first = subtitle.GetNextLine(0f);
            Assert.Equal((1, 1f, 4f, "Good evening, this is the radio."), (first.Index, first.From, first.To, first.Text));
            Assert.Equal(2, subtitle.GetNextLine(4.5f).Index);
            Assert.Equal(3, subtitle.GetNextLine(10f).Index);
            Assert.Same(SubtitleLine.Blank, subtitle.GetNextLine(16f));
        }
    }
}
