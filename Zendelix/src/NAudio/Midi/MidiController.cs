namespace Zendelix.Midi.Controllers
{
    /// <summary>
    /// Standard MIDI controller numbers
    /// </summary>
    public enum MidiController : byte
    {
        /// <summary>
        /// Modulation
        /// </summary>
        Modulation = 1,
        /// <summary>
        /// Main volume (data button increment/decrement)
        /// </summary>
        MainVolume = 7,
        /// <summary>
        /// Pan (center = 64)
        /// </summary>
        Pan = 10,
        /// <summary>
        /// Expression
        /// </summary>
        Expression = 11,
        /// <summary>
        /// Damper pedal on/off
        /// </summary>
        Sustain = 64,
        /// <summary>
        /// Effects send levels for reverb, tremolo and chorus; each takes a controller value of 0
        /// to 127.
        /// </summary>
        Reverb = 91,
        Tremolo = 92,
        Chorus = 93,
        /// <summary>
        /// Reset all controllers
        /// </summary>
        ResetAllControllers = 121,
        /// <summary>
        /// All notes off
        /// </summary>
        AllNotesOff = 123,
    }

}
