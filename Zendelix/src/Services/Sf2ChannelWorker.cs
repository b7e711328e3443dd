namespace Zendelix.Services
{
    /// <summary>
    /// Channel defaults of the SF2 synth: the octave that MIDI note 60 starts.
    /// </summary>
    public static class Sf2ChannelWorker
    {
        public const int DefaultOctave = 5;
    }

    /// <summary>
    /// MIDI status codes of the notes that TimeNotePlayer sends.
    /// </summary>
    public enum MidiControlCode
    {
        NoteOff = 128,
        NoteOn = 144
    }
}
