using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zendelix.Services;

namespace Zendelix.Helpers
{
    public class FollowersIdsCache
    {
        /// <summary>
        /// One list shared by the whole app. A pull clears and refills it in place, so references
        /// to it stay valid.
        /// </summary>
        public static readonly List<string> _followingIds;
        private static DateTime? _lastRefresh;

        public delegate void PullHandler();

        public static event PullHandler OnPulledFollowingIds;

        static FollowersIdsCache()
        {
            _followingIds = new List<string>();
        }

        /// <summary>
        /// Checks if we need to refresh the followers and refresh them if needed.
        /// </summary>
        /// <returns>Whether the list was refreshed or not</returns>
        public static async Task<bool> PullMyFollowersIfNeeded()
        {
            // Refreshes only when no pull has succeeded yet or the last success was over an hour
            // ago. The time is read from the local clock.
            if (!_lastRefresh.HasValue || DateTime.Now.Subtract(_lastRefresh.Value).TotalHours > 1)
            {
                var result = await PullFollowingIds(null);
                if (result)
                {
                    // Set only on success, so a failed pull is tried again on the next call.
                    _lastRefresh = DateTime.Now;
                }

                return result;
            }

            return false;
        }

        /// <summary>
        /// Pulls the list of user ids, which are followed by given id
        /// </summary>
        public static async Task<bool> PullFollowingIds(string id = null)
        {
            if (id == null)
            {
                // A null id means the signed-in profile. If that also has no id, nothing is
                // fetched and false is returned.
                id = Container.Instance.Resolve<Engine.Profile>().Id;
            }

            if (id == null)
            {
                return false;
            }

            var ids = await Container.Instance.Resolve<ServiceClient>().GetFollowingIds(id);
            // A null reply leaves the current list and listeners untouched. Listeners are told
            // only after the list has been replaced.
            if (ids != null)
            {
                _followingIds.Clear();
                _followingIds.AddRange(ids);
                if (OnPulledFollowingIds != null)
                {
                    OnPulledFollowingIds();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if logged in user is following certain user
        /// </summary>
        /// <param name="userId">Id of a user we want to check</param>
        /// <returns>weather the user is following the target user or not</returns>
        public static bool CheckUserFollowing(string userId)
        {
            foreach (var id in _followingIds)
            {
                // Exact, case-sensitive comparison.
                if (id.Equals(userId))
                {
                    return true;
                }
            }

            return false;
        }

        public static void AddFollower(string userId)
        {
            // No duplicate check. A repeated add leaves two entries, and RemoveFollower takes away
            // only the first.
            _followingIds.Add(userId);
        }

        public static void RemoveFollower(string userId)
        {
            _followingIds.Remove(userId);
        }

        public static bool IsClear()
        {
            // Also true before the first successful pull, and after a pull that returned no ids.
            return _followingIds.Count == 0;
        }

        public static void Clear()
        {
            _followingIds.Clear();
        }
    }
}
