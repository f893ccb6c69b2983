/*
 * Serializable subtitle entry holding its start and end times in milliseconds, the displayed lines
 * and a plaintext copy of them.
 */
namespace SubtitlesParser.Classes
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class SubtitleItem
    {
        public int StartTime;

        public int EndTime;

        public List<string> Lines;

        public List<string> PlaintextLines;

        public SubtitleItem()
        {
            Lines = new List<string>();
            PlaintextLines = new List<string>();
        }

        public override string ToString()
        {
            // Example: a StartTime of 83500 formats with "G" as 0:00:01:23.5000000.
            TimeSpan start = new TimeSpan(0, 0, 0, 0, StartTime);
            TimeSpan end = new TimeSpan(0, 0, 0, 0, EndTime);
            // Lines are joined with the platform newline; PlaintextLines is not used here.
            return string.Format("{0} --> {1}: {2}", start.ToString("G"), end.ToString("G"),
                string.Join(Environment.NewLine, Lines));
        }
    }
}
