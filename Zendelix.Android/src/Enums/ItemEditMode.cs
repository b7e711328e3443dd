/*
 * Lists two edit modes, and Position has the same value as Start.
 */
namespace Zendelix.Enums
{
    public enum ItemEditMode
    {
        Start,
        Duration,
        Position = Start
    }
}
