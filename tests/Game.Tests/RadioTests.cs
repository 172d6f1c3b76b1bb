/*
 * Checks the radio player across levels. A playback time saved in the prefs is resumed when a
 * level with the signal starts, while the first level reports a lost connection and stays silent.
 * The settings switch turns the radio and its saved flag off and on, and playback moves on to the
 * second episode with matching subtitles. Each start writes the prefs right after a one-step game
 * start and before the menu is reached.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VeldeFen.Subtitles;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class RadioTests : GameTest
    {
        [Fact]
        public void TheRadioResumesAtTheSavedTimeWhereALevelRegainsTheSignalAndShowsTheDueSubtitle()
        {
            // The game is started and stepped once so the prefs can be written before the menu
            // reads the saved radio time.
            Example.Scenes.StartGame();
            Engine.Step();
            GamePrefManager.SetRadioTime(5.5f);
            StartToMainMenu();
            PlayLevelFromMenu();
            Assert.True(Radio.instance.ConnectionLost);
            Assert.False(Radio.instance.IsPlaying);

            // Skipping the first level through the confirmation dialog leads to the next one,
            // where playback must begin.
            InGameGui.instance.SkipLevelClicked();
            Engine.Run(1f);
            Click(Field<Button>(InGameGui.instance.confirmationMenuSkipSwitch, "confirmButton"));
            Assert.True(Engine.RunUntil(() => Radio.instance.IsPlaying, 30f));
            Engine.Run(0.5f);

            // Playback starts at 5.5 s and runs another half second, so the position is expected
            // between 5 and 8 s, with the first episode's subtitle showing.
            Assert.InRange(Radio.instance.PlayingTime, 5f, 8f);
            var subtitle = Field<Text>(Field<SubtitlePlayer>(Radio.instance, "subtitlePlayer"), "subtitleLabel");
            Assert.True(subtitle.enabled);
            Assert.Equal("Tonight: the first episode.", subtitle.text);
        }

        // A new start at the saved radio time, the level picked from the story splash (Hole02 keeps the signal).
        private static void PlayTheSecondHoleWithTheRadioAt(float time)
        {
            Example.Scenes.StartGame();
            Engine.Step();
            GamePrefManager.SetRadioTime(time);
            // Index 1 is the second level, the same index the play tests read after Hole01 leads
            // to Hole02.
            GamePrefManager.SetLastPlayedLevel(1);
            StartToMainMenu();
            PlayLevelFromMenu();
        }

        [Fact]
        public void TheRadioPlaysInTheLevelPickedFromTheSplashAndTheSettingsSwitchStopsAndStartsIt()
        {
            PlayTheSecondHoleWithTheRadioAt(5.5f);
            Assert.True(Radio.instance.IsPlaying);
            Assert.InRange(Radio.instance.PlayingTime, 5f, 15f);

            InGameGui.instance.ShowSettinsPanel();
            Engine.Run(1f);
            var radioSwitch = Object.FindObjectsOfType<RadioButton>().Single(b => b.name == "Radio").GetComponent<Button>();
            Click(radioSwitch);
            Engine.Run(1f);
            Assert.False(Radio.instance.IsPlaying);
            Assert.False(GamePrefManager.IsRadioOn());

            Click(radioSwitch);
            Engine.Run(1f);
            Assert.True(Radio.instance.IsPlaying);
            Assert.True(GamePrefManager.IsRadioOn());
        }

        [Fact]
        public void TheRadioPassesToTheSecondEpisodeWithItsSubtitles()
        {
            // Starting 17 s in, the episode saved in the prefs must move to 2 within 20 s, and the
            // second episode's line must then be shown.
            PlayTheSecondHoleWithTheRadioAt(17f);
            var subtitle = Field<Text>(Field<SubtitlePlayer>(Radio.instance, "subtitlePlayer"), "subtitleLabel");

            Assert.True(Engine.RunUntil(() => GamePrefManager.GetRadioEpisode() == 2, 20f));
            Assert.True(Radio.instance.IsPlaying);
            Assert.True(Engine.RunUntil(() => subtitle.enabled && subtitle.text == "Tonight: the second episode.", 10f));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
