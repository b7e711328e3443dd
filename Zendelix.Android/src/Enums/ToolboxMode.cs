/*
 * Lists two toolbox modes, and Chord has the same value as Chords.
 */
namespace Zendelix.Enums
{
    public enum ToolboxMode
    {
        Relative,
        Chords,
        Chord = Chords
    }
}
