/*
 * Declares what an item needs for preview playback: a string id, an optional local id, an avatar
 * view and a play button.
 */
using Zendelix.Views;
namespace Zendelix.Adapters
{
    public interface IPreviewPlayable
    {
        string Id { get; set; }
        int? LocalId { get; set; }
        AvatarView Avatar { get; set; }
        CircleButton PlayPreview { get; set; }
    }
}
