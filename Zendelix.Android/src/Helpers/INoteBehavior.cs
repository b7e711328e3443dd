/*
 * Declares a note behavior as a behavior type paired with a settable name.
 */
using Zendelix.Sequencer;

namespace Zendelix.Helpers
{
    public interface INoteBehavior
    {
        BehaviorType BehaviorType { get; set; }
        string Name { get; set; }
    }
}
