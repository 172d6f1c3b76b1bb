/*
 * Shows, each frame, the subtitle line matching the player's playing time in a UI Text. The label
 * is hidden when nothing plays, no line applies, or the line has not started yet. The current line
 * is cached and looked up again only when the cache is cleared or playback passes the line's end.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace VeldeFen.Subtitles
{
    public class SubtitlePlayer : MonoBehaviour
    {
        [SerializeField] Text subtitleLabel;

        readonly Subtitle subtitles = new Subtitle();
        IPlayerSubtitle player;
        SubtitleLine currentLine;

        public void SetSize(bool large)
        {
            subtitleLabel.fontSize = large ? 48 : 36;
        }

        public void Initialize(IPlayerSubtitle player)
        {
            this.player = player;
        }

        public void SetSubtitleSource([NotNull] TextAsset subtitleSource)
        {
            subtitles.SetSubtitlesSource(subtitleSource);
            currentLine = null;
        }

        void Update()
        {
            if (player == null || !player.IsPlaying)
            {
                subtitleLabel.enabled = false;
                return;
            }

            // Blank has end time 0, so after the last line the lookup repeats every frame.
            if (currentLine == null || player.PlayingTime > currentLine.To)
            {
                currentLine = subtitles.GetNextLine(player.PlayingTime);
                subtitleLabel.text = currentLine.Text;
            }

            // A line fetched ahead of its start stays hidden until its From time is reached.
            if (currentLine == SubtitleLine.Blank || currentLine.From > player.PlayingTime)
            {
                subtitleLabel.enabled = false;
                return;
            }

            subtitleLabel.enabled = true;
        }

        public void SetEnabled(bool subEnabled)
        {
            // A disabled component gets no Update calls, so the label is hidden explicitly here.
            // Re-enabling clears the cache so the line is fetched again for the current time.
            enabled = subEnabled;

            if (subEnabled)
            {
                currentLine = null;
            }
            else
            {
                subtitleLabel.enabled = false;
            }
        }
    }
}
