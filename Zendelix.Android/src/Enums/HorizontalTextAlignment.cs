/*
 * Lists three horizontal text alignments: left, center and right.
 */
namespace Zendelix.Enums
{
    public enum HorizontalTextAlignment
    {
        Left,
        Center,
        Right,
    }
}
