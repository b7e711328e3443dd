/*
 * Two small enums, each naming a default mode and one alternative.
 */
namespace Zendelix.Sequencer
{
    public enum PlayMode
    {
        Default,
        Arpeggio
    }

    public enum EventPlayMode
    {
        Default,
        ChordStyleExplicit
    }
}
