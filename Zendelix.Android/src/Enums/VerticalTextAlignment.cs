/*
 * Lists three vertical text alignments: top, center and bottom.
 */
namespace Zendelix.Enums
{
    public enum VerticalTextAlignment
    {
        Top,
        Center,
        Bottom,
    }
}
