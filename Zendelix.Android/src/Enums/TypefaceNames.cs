/*
 * Names three typefaces as enum values, which other code uses to pick a font.
 */
namespace Zendelix.Enums
{
    public enum TypefaceNames
    {
        RobotoCondensed,
        RhythmsDownstem,
        LatoLight
    }
}
