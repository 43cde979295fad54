// Stands in for SubtitlesParser, a subtitle parsing library. A small working replacement holding
// only what CalroNex's SrtConvert calls: SrtParser.ParseStream reads SubRip (SRT) text, that is
// numbered blocks, each with a "hh:mm:ss,fff --> hh:mm:ss,fff" time line and then text lines up
// to a blank line, into SubtitleItems (times in milliseconds).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SubtitlesParser.Classes;

namespace SubtitlesParser.Classes
{
    public class SubtitleItem
    {
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public List<string> Lines { get; set; }
    }
}

namespace SubtitlesParser.Classes.Parsers
{
    public class SrtParser
    {
        static readonly Regex TimeLine = new Regex(@"^\s*(\d+):(\d{1,2}):(\d{1,2})[,.](\d{1,3})\s*-->\s*(\d+):(\d{1,2}):(\d{1,2})[,.](\d{1,3})");

        /// <summary>
        /// Reads the stream from its current position to its end. A block without a time line is
        /// skipped; a block whose time line has no text after it gives an item with no lines.
        /// </summary>
        public List<SubtitleItem> ParseStream(Stream srtStream, Encoding encoding)
        {
            List<SubtitleItem> items = new List<SubtitleItem>();
            StreamReader reader = new StreamReader(srtStream, encoding, true);
            List<string> block = new List<string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    AddItem(block, items);
                    block.Clear();
                }
                else
                {
                    block.Add(line);
                }
            }
            AddItem(block, items);
            return items;
        }

        static void AddItem(List<string> block, List<SubtitleItem> items)
        {
            for (int i = 0; i < block.Count; i++)
            {
                Match m = TimeLine.Match(block[i]);
                if (m.Success)
                {
                    items.Add(new SubtitleItem
                    {
                        StartTime = Milliseconds(m, 1),
                        EndTime = Milliseconds(m, 5),
                        Lines = block.GetRange(i + 1, block.Count - i - 1)
                    });
                    return;
                }
            }
        }

        /// <summary>
        /// "01:02:03,4" is read as 4 tenths of a second, as "01:02:03,400".
        /// </summary>
        static int Milliseconds(Match m, int group)
        {
            int hours = int.Parse(m.Groups[group].Value, CultureInfo.InvariantCulture);
            int minutes = int.Parse(m.Groups[group + 1].Value, CultureInfo.InvariantCulture);
            int seconds = int.Parse(m.Groups[group + 2].Value, CultureInfo.InvariantCulture);
            int fraction = int.Parse(m.Groups[group + 3].Value.PadRight(3, '0'), CultureInfo.InvariantCulture);
            return ((hours * 60 + minutes) * 60 + seconds) * 1000 + fraction;
        }
    }
}
