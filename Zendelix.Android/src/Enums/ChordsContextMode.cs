/*
 * Lists two chord context modes, one for copy and delete and one for paste.
 */
namespace Zendelix.Enums
{
    public enum ChordsContextMode
    {
        CopyDelete,
        Paste
    }
}
