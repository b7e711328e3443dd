using System.IO;
using System.Linq;
using NAudio.Midi;

namespace Zendelix.Midi
{
    /// <summary>
    /// The members that the MIDI code uses on NAudio.Midi types and that the package lacks.
    /// </summary>
    public static class MidiExtensions
    {
        extension(MidiFile)
        {
            /// <summary>
            /// Writes the events as a standard MIDI file to the stream.
            /// </summary>
            public static void Export(Stream stream, MidiEventCollection events)
            {
                var temp = Path.GetTempFileName();
                try
                {
                    MidiFile.Export(temp, events);
                    using (var input = File.OpenRead(temp))
                        input.CopyTo(stream);
                }
                finally
                {
                    File.Delete(temp);
                }
            }
        }

        extension(NoteOnEvent)
        {
            /// <summary>
            /// Middle C, the note that chord formulas are built on.
            /// </summary>
            public static int c => 60;
        }

        extension(MidiController)
        {
            public static MidiController ReverbDepth => (MidiController)Controllers.MidiController.Reverb;
        }

        extension(MidiEventCollection collection)
        {
            /// <summary>
            /// True when the note already sounds on the channel at that time.
            /// </summary>
            public bool CheckNote(int channel, long time, int note)
            {
                for (var track = 0; track < collection.Tracks; track++)
                    if (collection[track].OfType<NoteOnEvent>().Any(e => e.Channel == channel && e.NoteNumber == note && e.Velocity > 0 &&
                        e.AbsoluteTime <= time && time < e.AbsoluteTime + (e.OffEvent != null ? e.NoteLength : 1)))
                        return true;
                return false;
            }
        }
    }
}
