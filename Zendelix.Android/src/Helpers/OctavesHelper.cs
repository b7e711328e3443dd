/*
 * Maps keys 2 through 8 to labels one lower; for example, key 5 shows "4 oct". Keys are added in
 * descending order.
 */
using System.Collections.Generic;

namespace Zendelix.Helpers
{
    public static class OctavesHelper
    {
        public static Dictionary<int, string> Octaves;

        static OctavesHelper()
        {
            Octaves = new Dictionary<int, string>();
            Octaves.Add(8, "7 oct");
            Octaves.Add(7, "6 oct");
            Octaves.Add(6, "5 oct");
            Octaves.Add(5, "4 oct");
            Octaves.Add(4, "3 oct");
            Octaves.Add(3, "2 oct");
            Octaves.Add(2, "1 oct");
        }
    }
}
