/*
 * Holds the four triplet behaviors. Each one pairs a note denominator with an actual denominator
 * 1.5 times as large, for example 4 with 6. The lookups scan the list by BehaviorType.
 */
using Zendelix.Sequencer;
using System.Collections.Generic;
using System.Linq;

namespace Zendelix.Helpers
{
    public static class TripletHelper
    {
        public static List<TripletItem> Triplets;

        static TripletHelper()
        {
            // Insertion order sets the triplet positions that NoteBehaviorHelper indexes after the
            // default item.
            Triplets = new List<TripletItem>();
            Triplets.Add(new TripletItem(BehaviorType.TripletHalf, 2, 3, "1/2 Triplet (1/3)"));
            Triplets.Add(new TripletItem(BehaviorType.TripletQuarter, 4, 6, "1/4 Triplet (1/6)"));
            Triplets.Add(new TripletItem(BehaviorType.TripletEighth, 8, 12, "1/8 Triplet (1/12)"));
            Triplets.Add(new TripletItem(BehaviorType.TripletSixteenth, 16, 24, "1/16 Triplet (1/24)"));
        }

        /// <summary>
        /// Returns the first item with the given type, or null when none matches.
        /// </summary>
        public static TripletItem GetTripletItem(BehaviorType type)
        {
            TripletItem item = TripletHelper.Triplets.Where(t => t.BehaviorType == type).FirstOrDefault();
            return item;
        }

        public static string GetTripletName(BehaviorType type)
        {
            // Only the four triplet types work here. For any other type, such as Default, the item
            // is null and reading Name throws NullReferenceException.
            TripletItem item = GetTripletItem(type);
            return item.Name;
        }

        public static string[] GetTripletNames()
        {
            return TripletHelper.Triplets.Select(t => t.Name).ToArray();
        }
    }

}
