/*
 * Lists the copy states an event passes through: none, selected, in buffer, removed.
 */
namespace Zendelix.Enums
{
    public enum EventCopyState
    {
        None,
        Selected,
        InBuffer,
        Removed,
    }
}
