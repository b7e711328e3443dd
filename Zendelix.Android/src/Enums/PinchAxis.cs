/*
 * Lists the axes a pinch can follow, with None as the default value.
 */
namespace Zendelix.Enums
{
    public enum PinchAxis
    {
        None,
        Horizontal,
        Vertical
    }
}
