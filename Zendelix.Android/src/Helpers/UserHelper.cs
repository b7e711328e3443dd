/*
 * Null-safe checks on user data. The HasItemPro overloads unwrap a follower, comment or list item
 * to its user and report the user's HasPro flag, returning false when any step is null.
 * IsCurrentUserOwner compares an id with the workspace profile's id and returns false when either
 * is missing.
 */
using Android.Content;
using Android.Widget;
using Zendelix.Fragments;
using Zendelix.Adapters;
using Zendelix.Dto;
using Zendelix.Services;

namespace Zendelix.Helpers
{
    public static class UserHelper
    {
        public static bool HasItemPro(FollowerDto item)
        {
            return item != null && HasItemPro(item.UserDto);
        }

        public static bool HasItemPro(CommentItem item)
        {
            return item != null && HasItemPro(item.User);
        }

        public static bool HasItemPro(ListItemDto item)
        {
            return item != null && HasItemPro(item.CreatedBy);
        }

        public static bool HasItemPro(UserDto user)
        {
            return user != null && user.HasPro;
        }

        public static bool IsCurrentUserOwner(string userId)
        {
            var workspace = Container.Instance.Resolve<Workspace>();
            if (workspace.Profile == null || userId == null)
            {
                return false;
            }
            return workspace.Profile.Id == userId;
        }
    }
}
