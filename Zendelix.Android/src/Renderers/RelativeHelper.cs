namespace Zendelix.Renderers
{
    /// <summary>
    /// Backgrounds of the chord buttons by the chord's degree in the song scale.
    /// </summary>
    internal static class RelativeHelper
    {
        static readonly int[] _degreeBackgrounds =
        {
            Resource.Drawable._0_All_Reusable_Buttons_copy,
            Resource.Drawable._0_All_Reusable_Buttons_copy_2,
            Resource.Drawable._0_All_Reusable_Buttons_copy_3,
            Resource.Drawable._0_All_Reusable_Buttons_copy_4,
            Resource.Drawable._0_All_Reusable_Buttons_copy_5,
        };

        /// <summary>
        /// Degrees 1 to 5 get a background each; a chord outside the scale (position 0) or on a
        /// higher degree gets the plain reusable button.
        /// </summary>
        public static int GetRelativeBackgroundResource(int relativePosition)
        {
            if (relativePosition >= 1 && relativePosition <= _degreeBackgrounds.Length)
                return _degreeBackgrounds[relativePosition - 1];

            return Resource.Drawable._0_All_Reusable_Buttons;
        }
    }
}
