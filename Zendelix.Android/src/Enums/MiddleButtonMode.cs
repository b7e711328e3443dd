/*
 * Lists four modes for a middle button: save, remix, save remix and clear.
 */
namespace Zendelix.Enums
{
    public enum MiddleButtonMode
    {
        Save,
        Remix,
        SaveRemix,
        Clear
    }
}
