using Zendelix.Sequencer;

namespace Zendelix.Helpers
{

    public class TripletItem : INoteBehavior
    {
        public BehaviorType BehaviorType { get; set; }

        /// <summary>
        /// Example: Half triplet: 2
        /// </summary>
        public int Denumerator { get; set; }

        /// <summary>
        /// Example: Half triplet: 3
        /// Meaning that 3 half note triplets equals 2 half notes
        /// </summary>
        public int ActualDenumerator { get; set; }

        public string Name { get; set; }

        public TripletItem(BehaviorType type, int denum, int actDenum, string name)
        {
            this.BehaviorType = type;
            this.Denumerator = denum;
            this.ActualDenumerator = actDenum;
            this.Name = name;
        }
    }

}
