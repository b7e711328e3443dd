namespace Zendelix
{
    public static class Constants
    {
        /// <summary>
        /// Shortest name a song or track is saved under.
        /// </summary>
        public const int MIN_NAME_LENGTH = 5;
    }
}
