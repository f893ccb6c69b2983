/*
 * Asset holding timed subtitle entries, which SubtitlePlayer walks in list order.
 */
using System.Collections.Generic;
using SubtitlesParser.Classes;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SubtitleAsset : ScriptableObject
    {
        public List<SubtitleItem> Subtitles = new List<SubtitleItem>();
    }
}
