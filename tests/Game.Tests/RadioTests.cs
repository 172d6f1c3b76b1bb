using UnityEngine;
using UnityEngine.UI;
using VeldeFen.Subtitles;
using Xunit;

namespace Game.Tests
{
    public class RadioTests : GameTest
    {
        [Fact]
        public void TheRadioResumesAtTheSavedTimeWhereALevelRegainsTheSignalAndShowsTheDueSubtitle()
        {
            Example.Scenes.StartGame();
            Engine.Step();
            GamePrefManager.SetRadioTime(5.5f);
            StartToMainMenu();
            PlayLevelFromMenu();
            Assert.True(Radio.instance.ConnectionLost);
            Assert.False(Radio.instance.IsPlaying);

            InGameGui.instance.SkipLevelClicked();
            Engine.Run(1f);
            Click(Field<Button>(InGameGui.instance.confirmationMenuSkipSwitch, "confirmButton"));
            Assert.True(Engine.RunUntil(() => Radio.instance.IsPlaying, 30f));
            Engine.Run(0.5f);

            Assert.InRange(Radio.instance.PlayingTime, 5f, 6f);
            var subtitle = Field<Text>(Field<SubtitlePlayer>(Radio.instance, "subtitlePlayer"), "subtitleLabel");
            Assert.True(subtitle.enabled);
            Assert.Equal("Tonight: the first episode.", subtitle.text);
        }
    }
}
