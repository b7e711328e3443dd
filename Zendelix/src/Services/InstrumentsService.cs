/*
 * Builds two name tables from fixed arrays and a default list of drum notes. Instruments maps a
 * program number to its name, and Drumskit maps a percussion note to its name. FormatDrumset
 * merges the user's drum notes with the notes a section plays, keeps only notes Drumskit knows,
 * and sorts them. All tables are built once, in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Zendelix.Sequencer;

namespace Zendelix.Services
{
    /// <summary>
    /// Names of the General MIDI programs (keyed by the program number a track's Instrument holds)
    /// and of the drum kit sounds (keyed by the note number a drum event's Note holds).
    /// </summary>
    public class InstrumentsService
    {
        /// <summary>
        /// An entry's position is its program number, so the order must not change:
        /// Instrument.AcousticGuitar (24) finds "Acoustic Guitar (nylon)" at index 24, after the
        /// eight pianos, eight chromatic percussion sounds and eight organs.
        /// </summary>
        static readonly string[] ProgramNames =
        {
            "Acoustic Grand Piano", "Bright Acoustic Piano", "Electric Grand Piano", "Honky-tonk Piano",
            "Electric Piano 1", "Electric Piano 2", "Harpsichord", "Clavinet",
            "Celesta", "Glockenspiel", "Music Box", "Vibraphone", "Marimba", "Xylophone", "Tubular Bells", "Dulcimer",
            "Drawbar Organ", "Percussive Organ", "Rock Organ", "Church Organ", "Reed Organ", "Accordion", "Harmonica", "Tango Accordion",
            "Acoustic Guitar (nylon)", "Acoustic Guitar (steel)", "Electric Guitar (jazz)", "Electric Guitar (clean)",
            "Electric Guitar (muted)", "Overdriven Guitar", "Distortion Guitar", "Guitar Harmonics",
            "Acoustic Bass", "Electric Bass (finger)", "Electric Bass (pick)", "Fretless Bass",
            "Slap Bass 1", "Slap Bass 2", "Synth Bass 1", "Synth Bass 2",
            "Violin", "Viola", "Cello", "Contrabass", "Tremolo Strings", "Pizzicato Strings", "Orchestral Harp", "Timpani",
            "String Ensemble 1", "String Ensemble 2", "Synth Strings 1", "Synth Strings 2",
            "Choir Aahs", "Voice Oohs", "Synth Voice", "Orchestra Hit",
            "Trumpet", "Trombone", "Tuba", "Muted Trumpet", "French Horn", "Brass Section", "Synth Brass 1", "Synth Brass 2",
            "Soprano Sax", "Alto Sax", "Tenor Sax", "Baritone Sax", "Oboe", "English Horn", "Bassoon", "Clarinet",
            "Piccolo", "Flute", "Recorder", "Pan Flute", "Blown Bottle", "Shakuhachi", "Whistle", "Ocarina",
            "Lead 1 (square)", "Lead 2 (sawtooth)", "Lead 3 (calliope)", "Lead 4 (chiff)",
            "Lead 5 (charang)", "Lead 6 (voice)", "Lead 7 (fifths)", "Lead 8 (bass + lead)",
            "Pad 1 (new age)", "Pad 2 (warm)", "Pad 3 (polysynth)", "Pad 4 (choir)",
            "Pad 5 (bowed)", "Pad 6 (metallic)", "Pad 7 (halo)", "Pad 8 (sweep)",
            "FX 1 (rain)", "FX 2 (soundtrack)", "FX 3 (crystal)", "FX 4 (atmosphere)",
            "FX 5 (brightness)", "FX 6 (goblins)", "FX 7 (echoes)", "FX 8 (sci-fi)",
            "Sitar", "Banjo", "Shamisen", "Koto", "Kalimba", "Bagpipe", "Fiddle", "Shanai",
            "Tinkle Bell", "Agogo", "Steel Drums", "Woodblock", "Taiko Drum", "Melodic Tom", "Synth Drum", "Reverse Cymbal",
            "Guitar Fret Noise", "Breath Noise", "Seashore", "Bird Tweet", "Telephone Ring", "Helicopter", "Applause", "Gunshot"
        };

        /// <summary>
        /// The General MIDI percussion sounds, from note 35 on.
        /// </summary>
        static readonly string[] DrumNames =
        {
            "Acoustic Bass Drum", "Bass Drum", "Side Stick", "Acoustic Snare", "Hand Clap", "Electric Snare",
            "Low Floor Tom", "Closed Hi-Hat", "High Floor Tom", "Pedal Hi-Hat", "Low Tom", "Open Hi-Hat",
            "Low-Mid Tom", "Hi-Mid Tom", "Crash Cymbal 1", "High Tom", "Ride Cymbal 1", "Chinese Cymbal",
            "Ride Bell", "Tambourine", "Splash Cymbal", "Cowbell", "Crash Cymbal 2", "Vibraslap",
            "Ride Cymbal 2", "Hi Bongo", "Low Bongo", "Mute Hi Conga", "Open Hi Conga", "Low Conga",
            "High Timbale", "Low Timbale", "High Agogo", "Low Agogo", "Cabasa", "Maracas",
            "Short Whistle", "Long Whistle", "Short Guiro", "Long Guiro", "Claves", "Hi Wood Block",
            "Low Wood Block", "Mute Cuica", "Open Cuica", "Mute Triangle", "Open Triangle"
        };

        /// <summary>
        /// DrumNames[0] belongs to this note, so note n sits at index n - 35: 36 gives index 1
        /// "Bass Drum", and 38 gives index 3 "Acoustic Snare".
        /// </summary>
        const int FirstDrumNote = 35;

        public InstrumentsService()
        {
            // Keys run from 0 to ProgramNames.Length - 1; a program number outside that range has
            // no entry, and indexing the dictionary with it throws KeyNotFoundException.
            Instruments = Enumerable.Range(0, ProgramNames.Length).ToDictionary(i => i, i => ProgramNames[i]);
            // Each key is shifted by FirstDrumNote, so keys start at 35; notes below 35 or past
            // the last name have no entry.
            Drumskit = Enumerable.Range(0, DrumNames.Length).ToDictionary(i => FirstDrumNote + i, i => DrumNames[i]);
            // Kick, snare, closed and open hi-hat, crash and ride until the user picks others.
            UserSelectedDrumskit = new List<int> { 36, 38, 42, 46, 49, 51 };
        }

        /// <summary>
        /// Only the constructor assigns this property, but callers can still change the
        /// dictionary's contents.
        /// </summary>
        public Dictionary<int, string> Instruments { get; private set; }

        public Dictionary<int, string> Drumskit { get; private set; }

        /// <summary>
        /// The drum sounds that the drum editor offers as pads.
        /// </summary>
        public List<int> UserSelectedDrumskit { get; private set; }

        /// <summary>
        /// The pads of a drum section: the user's drum sounds and every sound the section plays,
        /// in note order.
        /// </summary>
        public Dictionary<int, string> FormatDrumset(Section section)
        {
            // Section items with no Note are skipped. At this point a note can appear twice, once
            // from the user's list and once from the section.
            var notes = UserSelectedDrumskit.Concat(section.Items.Where(i => i.Note.HasValue).Select(i => i.Note.Value));
            // Distinct is needed because ToDictionary throws on a duplicate key. Where drops notes
            // Drumskit lacks. With the default list and a section playing 30, 38 and 39, note 30
            // is dropped, 38 is kept once and 39 is added, giving 36, 38, 39, 42, 46, 49, 51.
            return notes.Distinct().Where(Drumskit.ContainsKey).OrderBy(n => n).ToDictionary(n => n, n => Drumskit[n]);
        }
    }
}
