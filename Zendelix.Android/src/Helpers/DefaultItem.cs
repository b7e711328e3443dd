/*
 * A note with no special behavior: its type is BehaviorType.Default and its name is "Default".
 * NoteBehaviorHelper lists it first.
 */
using Zendelix.Sequencer;
namespace Zendelix.Helpers
{
    /// <summary>
    /// Default behavior, without anything fancy
    /// </summary>
    public class DefaultItem : INoteBehavior
    {
        public BehaviorType BehaviorType { get; set; }
        public string Name { get; set; }

        public DefaultItem()
        {
            this.BehaviorType = BehaviorType.Default;
            this.Name = "Default";
        }
    }
}
