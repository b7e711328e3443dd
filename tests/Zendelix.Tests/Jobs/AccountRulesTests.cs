/*
 * Exercises the account helpers beneath the job tests. Validation is checked on its own; the
 * profile is loaded, merged and logged out in a fresh core container, with each step read back
 * through a new Profile over the same settings to prove it was saved. The followed-users cache is
 * checked against the backend replacement inside a started device, because its pulls run through
 * the app's client and need the device loop to finish.
 */
using System;
using System.Linq;
using System.Net.Http;
using Zendelix.Dto;
using Zendelix.Engine;
using Zendelix.Helpers;
using Zendelix.Services;
using Xunit;

namespace Zendelix.Tests.Jobs
{
    /// <summary>The rules beneath J38 to J43: input validation, the signed-in profile, the cache of followed users.</summary>
    public class AccountRulesTests
    {
        [Fact]
        public void ValidationHelper_ChecksEmailsUserNamesAndPasswords()
        {
            // An address passes only with a non-empty part after @, a dot in the domain and no
            // spaces.
            Assert.True(ValidationHelper.ValidateEmail("bob@example.com"));
            Assert.False(ValidationHelper.ValidateEmail("a@"));
            Assert.False(ValidationHelper.ValidateEmail("bob@example"));
            Assert.False(ValidationHelper.ValidateEmail("b ob@example.com"));

            Assert.True(ValidationHelper.ValidateUsername("bob_1-x"));
            Assert.True(ValidationHelper.ValidateUsername("bob!"));
            // Two characters are too few, a space is refused and 21 characters are too many, while
            // punctuation such as ! is accepted.
            Assert.False(ValidationHelper.ValidateUsername("bo"));
            Assert.False(ValidationHelper.ValidateUsername("b ob"));
            Assert.False(ValidationHelper.ValidateUsername(new string('b', 21)));
            // A login name may be an e-mail address; only its length counts.
            Assert.True(ValidationHelper.ValidateUsername("bob@example.com", false));
            // With the second argument false only length is checked, and 255 characters is already
            // too long.
            Assert.False(ValidationHelper.ValidateUsername(new string('b', 255), false));

            // Six characters pass and five do not.
            Assert.True(ValidationHelper.ValidatePassword("secret"));
            Assert.False(ValidationHelper.ValidatePassword("12345"));
        }

        [Fact]
        public void Profile_LoadKeepsAndSavesTheSession_MergeTakesTheEditableFields_LogoutDropsSessionAndPro()
        {
            var container = CoreServices.Start();
            var settings = container.Resolve<ISettingsManager>();
            var profile = container.Resolve<Profile>();
            var changes = 0;
            // Counts the Changed events so the test can prove that Load raises exactly one.
            profile.Changed += (s, e) => changes++;

            profile.Load(container.Resolve<ISerializer>().FromString<Profile>(
                "{\"id\":\"u1\",\"token\":\"t1\",\"username\":\"bob\",\"firstName\":\"Bob\",\"proExpiration\":\"2100-01-01T00:00:00Z\"}"));
            Assert.Equal(1, changes);
            Assert.True(profile.IsAuthenticated);
            // The far-future expiry is what makes the profile count as subscribed.
            Assert.True(profile.HasSubscription());
            // A new Profile over the same settings reads back what Load stored, showing that Load
            // persists the session.
            var restored = new Profile(settings);
            Assert.Equal(("u1", "t1", "Bob"), (restored.Id, restored.Token, restored.FirstName));

            // A login reply without an expiry keeps the one known.
            profile.Load(container.Resolve<ISerializer>().FromString<Profile>("{\"id\":\"u1\",\"token\":\"t2\",\"username\":\"bob\"}"));
            // Only the date part is compared, so the time of day and the zone of the parsed value
            // do not matter.
            Assert.Equal(new DateTime(2100, 1, 1), profile.ProExpiration.Value.Date);
            Assert.Equal("t2", profile.Token);

            // The DTO's Id is ignored and the signed-in id kept, while username, names and website
            // are copied, including a null last name.
            profile.Merge(new UserDto { Id = "other", Username = "bobby", FirstName = "Robert", Website = "http://bob.example" });
            Assert.Equal(("u1", "bobby", "Robert", null, "http://bob.example"), (profile.Id, profile.Username, profile.FirstName, profile.LastName, profile.Website));

            // Logout drops the token, the subscription and the social token but keeps the
            // username, and the check through a new Profile shows the cleared values were saved
            // too.
            profile.Logout();
            Assert.False(profile.IsAuthenticated);
            Assert.False(profile.HasSubscription());
            Assert.Null(profile.SocialToken);
            Assert.Equal("bobby", profile.Username);
            restored = new Profile(settings);
            Assert.Null(restored.Token);
            Assert.Null(restored.ProExpiration);
        }

        [Fact]
        public void FollowersIdsCache_PullsTheFollowedIdsOncePerHour_AndKeepsThemOnAFailedPull()
        {
            var alice = AccountTests.User("alice");
            var carol = AccountTests.User("carol");
            var bob = AccountTests.User("bob");
            // The follow is made straight at the backend with the follower's token, before the app
            // starts, so the first pull must find it.
            AppDevice.Call(HttpMethod.Post, "/api/v1/links/" + alice.Id, "{}", bob.Token);
            using (var device = AppDevice.Start())
            {
                // Pumps the device loop until the task completes, failing the test if RunUntil
                // gives up, then answers the task's result.
                T Wait<T>(System.Threading.Tasks.Task<T> task) { Assert.True(device.RunUntil(() => task.IsCompleted)); return task.Result; }
                Assert.NotNull(Wait(Container.Instance.Resolve<ServiceClient>().Authenticate(bob.Name, AccountTests.Password)));
                // A new process has pulled nothing yet.
                typeof(FollowersIdsCache).GetField("_lastRefresh", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                FollowersIdsCache.Clear();
                var pulls = 0;
                // Counts the raises of OnPulledFollowingIds, so the test can tell a real pull from
                // a skipped or failed one.
                FollowersIdsCache.PullHandler counted = () => pulls++;
                FollowersIdsCache.OnPulledFollowingIds += counted;
                try
                {
                    // The first pull answers true and fills the cache with the followed user.
                    Assert.True(Wait(FollowersIdsCache.PullMyFollowersIfNeeded()));
                    Assert.True(FollowersIdsCache.CheckUserFollowing(alice.Id));
                    Assert.Equal(1, pulls);

                    // Within the hour the list is not pulled again; follows made here are kept in it.
                    AppDevice.Call(HttpMethod.Post, "/api/v1/links/" + carol.Id, "{}", bob.Token);
                    // A second call within the hour answers false and skips the backend, so the
                    // follow made there just now is not seen.
                    Assert.False(Wait(FollowersIdsCache.PullMyFollowersIfNeeded()));
                    Assert.False(FollowersIdsCache.CheckUserFollowing(carol.Id));
                    // Local follows and unfollows change the cached list directly, without a pull.
                    FollowersIdsCache.AddFollower(carol.Id);
                    FollowersIdsCache.RemoveFollower(alice.Id);
                    Assert.True(FollowersIdsCache.CheckUserFollowing(carol.Id));
                    Assert.False(FollowersIdsCache.CheckUserFollowing(alice.Id));

                    // An unknown user gives no answer: the list stays as it was.
                    Assert.False(Wait(FollowersIdsCache.PullFollowingIds("nobody")));
                    Assert.Equal(new[] { carol.Id }, FollowersIdsCache._followingIds.ToArray());
                    Assert.Equal(1, pulls);

                    FollowersIdsCache.Clear();
                    Assert.True(FollowersIdsCache.IsClear());
                }
                finally
                {
                    // Unsubscribing and clearing in finally keeps the static handler and list from
                    // leaking into later tests even when an assertion fails.
                    FollowersIdsCache.OnPulledFollowingIds -= counted;
                    FollowersIdsCache.Clear();
                }
            }
        }
    }
}
