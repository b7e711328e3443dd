/*
 * Defines named chord groups, each with a ShiftLastNotes count, and exposes six shared static
 * instances. Principal, relative minor and common chords have a count of 0, while ninths,
 * elevenths and thirteenths have 2, 3 and 4.
 */
namespace Zendelix.Services
{
    public class ChordGroup
    {
        public ChordGroup(string name, int shifLastNotes)
        {
            Name = name;
            ShiftLastNotes = shifLastNotes;
        }

        public string Name { get; set; }

        public int ShiftLastNotes { get; set; }

        public static readonly ChordGroup Principal = new ChordGroup("principal", 0);

        public static readonly ChordGroup RelativeMinor = new ChordGroup("relative_minor", 0);

        public static readonly ChordGroup CommonChords = new ChordGroup("common_chords", 0);

        public static readonly ChordGroup Ninths = new ChordGroup("ninths", 2);

        public static readonly ChordGroup Elevenths = new ChordGroup("elevenths", 3);

        public static readonly ChordGroup Thirteenths = new ChordGroup("thirteenths", 4);
    }
}
