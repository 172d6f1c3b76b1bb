/*
 * Parses subtitle text made of blocks into SubtitleLine objects. Each block is an index line, a
 * "from --> to" time line using comma decimals, one or more text lines, and a blank separator. It
 * then answers which line is current or next for a playback time. The lookup compares only end
 * times and assumes lines are ordered by them.
 */
using System.Collections.Generic;
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace VeldeFen.Subtitles
{
    public class Subtitle
    {
        /// <summary>
        /// Stays null until a source is set, and GetNextLine returns Blank in that case.
        /// </summary>
        private List<SubtitleLine> subtitleLines;

        public void SetSubtitlesSource([NotNull] TextAsset subtitleAsset)
        {
            subtitleLines = ParseSubtitlesFromFile(subtitleAsset);
        }

        /// <summary>
        /// For end times 2, 5 and 9: time 1 gives the first line, 6 gives the third, and 10 gives
        /// Blank. A time exactly equal to an end time matches no branch and yields Blank. The
        /// returned line may not have started yet, so callers check From.
        /// </summary>
        public SubtitleLine GetNextLine(float time)
        {
            if (subtitleLines == null)
            {
                return SubtitleLine.Blank;
            }

            if (subtitleLines.Count == 0)
            {
                return SubtitleLine.Blank;
            }

            if (subtitleLines[subtitleLines.Count - 1].To < time)
            {
                return SubtitleLine.Blank;
            }

            if (subtitleLines[0].To > time)
            {
                return subtitleLines[0];
            }

            for (int i = 0; i < subtitleLines.Count - 1; i++)
            {
                if (subtitleLines[i].To < time && subtitleLines[i + 1].To > time)
                {
                    return subtitleLines[i + 1];
                }
            }

            return SubtitleLine.Blank;
        }

        static List<SubtitleLine> ParseSubtitlesFromFile([NotNull] TextAsset textAsset)
        {
            // Empty entries are kept because blank lines mark block boundaries.
            var subtitles = textAsset.text.Split(new[] {"\r\n", "\r", "\n"}, StringSplitOptions.None);

            var lines = new List<SubtitleLine>();

            var i = 0;
            // An empty line at a block start ends parsing, so a doubled blank line stops reading
            // there.
            while (i < subtitles.Length && subtitles[i] != "")
            {
                var index = -1;
                // TryParse writes 0 on failure, so an unparseable index becomes 0, not -1.
                Int32.TryParse(subtitles[i], out index);

                i++;
                // "00:00:01,500" becomes "00:00:01.500", which parses as 1.5 seconds; a failed
                // parse leaves zero.
                subtitles[i] = subtitles[i].Replace(',', '.');
                var lineTimes = subtitles[i].Split(new[] {"-->"}, StringSplitOptions.RemoveEmptyEntries);
                TimeSpan timeSpanFrom;
                TimeSpan.TryParse(lineTimes[0], out timeSpanFrom);
                TimeSpan timeSpanTo;
                TimeSpan.TryParse(lineTimes[1], out timeSpanTo);

                i++;
                var lineText = "";
                // Consecutive text lines are joined with CRLF until the blank separator.
                while (i < subtitles.Length && !string.IsNullOrEmpty(subtitles[i]))
                {
                    if (lineText != string.Empty)
                    {
                        lineText += "\r\n";
                    }
                    lineText += subtitles[i];
                    i++;
                }

                // Skips the blank separator line.
                i++;

                lines.Add(new SubtitleLine(index, Convert.ToSingle(timeSpanFrom.TotalSeconds),
                    Convert.ToSingle(timeSpanTo.TotalSeconds), lineText));
            }

            return lines;
        }
    }

    public class SubtitleLine
    {
        public int Index { get; }
        public float From { get; }
        public float To { get; }
        public string Text { get; }

        /// <summary>
        /// One shared instance is returned for "no line", and callers compare it by reference.
        /// </summary>
        public static readonly SubtitleLine Blank = new SubtitleLine(-1, 0, 0, string.Empty);

        public SubtitleLine(int index, float @from, float to, string text)
        {
            Index = index;
            From = @from;
            To = to;
            Text = text;
        }

        public override string ToString()
        {
            return string.Format("{0}. FROM: {1} - TO: {2} TEXT: {3}", Index, From, To, Text);
        }
    }
}
