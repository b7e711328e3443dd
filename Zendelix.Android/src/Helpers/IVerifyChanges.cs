/*
 * Declares flags for whether something was changed and whether its changes should be checked.
 */
namespace Zendelix.Helpers
{
    public interface IVerifyChanges
    {
        bool WasChanged { get; set; }
        bool ShouldVerifyChanges { get; set; }
    }
}
