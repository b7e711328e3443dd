/*
 * Builds the note-behavior list with the shared default item first, followed by every triplet in
 * TripletHelper order. Each call builds a fresh list, so names and indexes line up.
 */
using System.Collections.Generic;
using System.Linq;
using Zendelix.Sequencer;

namespace Zendelix.Helpers
{
	
    /// <summary>
    /// Provides behaivors for notes. Ex.: triplets.
    /// </summary>
    public class NoteBehaviorHelper
    {
        private static DefaultItem _defaultItem;

        static NoteBehaviorHelper()
        {
            _defaultItem = new DefaultItem();
        }

        public static List<INoteBehavior> GetBehaviors()
        {
            List<INoteBehavior> behaviors = new List<INoteBehavior>() { _defaultItem };
            behaviors.AddRange(TripletHelper.Triplets);

            return behaviors;
        }

        public static string[] GetBehaviorNames()
        {
            return NoteBehaviorHelper.GetBehaviors().Select(b => b.Name).ToArray();
        }

        /// <summary>
        /// A null type maps to index 0, the default item. A type with no match gives null from
        /// FirstOrDefault, and IndexOf returns -1. For example, TripletQuarter gives index 2.
        /// </summary>
        public static int GetBehaviorIndex(BehaviorType? type)
        {
            if (type == null)
            {
                return 0;
            }

            List<INoteBehavior> behaviors = GetBehaviors();
            return behaviors.IndexOf(behaviors.Where(b => b.BehaviorType == type.Value).FirstOrDefault());
        }
    }
}
