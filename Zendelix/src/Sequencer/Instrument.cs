namespace Zendelix.Sequencer
{
    /// <summary>
    /// General MIDI programs, numbered from 0 as a track's Instrument holds them.
    /// </summary>
    public enum Instrument
    {
        AcousticGuitar = 24
    }
}
