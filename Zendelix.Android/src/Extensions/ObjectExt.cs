namespace Zendelix
{
    public static class ObjectExt
    {
        /// <summary>
        /// Equality through object.Equals, so x.Is(null) holds for a null reference or an empty
        /// nullable.
        /// </summary>
        public static bool Is<T>(this T obj, T other)
        {
            return Equals(obj, other);
        }

        public static bool IsNot<T>(this T obj, T other)
        {
            return !Equals(obj, other);
        }
    }
}
