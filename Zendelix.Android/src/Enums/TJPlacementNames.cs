/*
 * Lists two placement names as enum values, ProThroughOffer first and Placement1 second.
 */
namespace Zendelix.Enums
{
    public enum TJPlacementNames
    {
        ProThroughOffer,
        Placement1
    }
}
