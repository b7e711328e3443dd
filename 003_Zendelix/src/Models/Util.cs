using System.Collections.Generic;

namespace Zendelix.Models
{
    /// <summary>
    /// Sample data for the example friend model.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Returns five friends with ids 1 to 5, titles "Friend 1" to "Friend 5", no image and
        /// no nested friends.
        /// </summary>
        public static List<FriendViewModel> GenerateFriends()
        {
            var friends = new List<FriendViewModel>();
            for (var i = 1; i <= 5; i++)
            {
                friends.Add(new FriendViewModel { Id = i, Title = "Friend " + i, Items = new List<FriendViewModel>() });
            }

            return friends;
        }
    }
}
