/*
 * Describes a string instrument by name, fret count and a tuning array with one entry per string;
 * Strings is derived from that array.
 */
using System.Collections.Generic;
using Zendelix.Enums;

namespace Zendelix.EngineElements
{
    public class StringInstrument
    {
        public StringInstrument(string name, int frets, int[] tuning)
        {
            this.Name = name;
            this.Frets = frets;
            this.Tuning = tuning;
        }

        public string Name { get; set; }

        public int Strings { get { return Tuning.Length; } }

        public int Frets { get; set; }

        public int[] Tuning { get; set; }

        public void AddString(int idx, int tune)
        {
            // Copies into a list to insert, then replaces Tuning. With {1,2,3}, AddString(0, 9)
            // gives {9,1,2,3} and Strings becomes 4.
            List<int> list = new List<int>(Tuning);
            list.Insert(idx, tune);
            Tuning = list.ToArray();
        }

        public void RemoveString(int idx)
        {
            List<int> list = new List<int>(Tuning);
            list.RemoveAt(idx);
            Tuning = list.ToArray();
        }
    }
}
