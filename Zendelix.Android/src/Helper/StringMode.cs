/*
 * Lists three string modes, with Normal as the default, followed by Closed and Root.
 */
namespace Zendelix.Helper
{
    public enum StringMode
    {
        Normal,
        Closed,
        Root
    }
}
