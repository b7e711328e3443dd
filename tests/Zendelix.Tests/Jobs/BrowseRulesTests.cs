/*
 * Checks two rules beneath the browse jobs without starting a device: which links the URL parser
 * accepts, which of them take over the screen and which command each queues on the workspace, and
 * where the songs list inserts ad items for a free or a Pro profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zendelix.Commands;
using Zendelix.Dto;
using Zendelix.Engine;
using Zendelix.Fragments;
using Zendelix.Services;

namespace Zendelix.Tests.Jobs
{
    /// <summary>The rules beneath J2 and J6-J10: the link parser's hosts and segments, ad placement.</summary>
    public class BrowseRulesTests
    {
        /// <summary>The commands a link queued for Home, by type name; the queue is emptied.</summary>
        static List<string> Queued(Workspace workspace)
        {
            // The postponed commands are private, so they are read by reflection; clearing the
            // queue afterwards lets each link case see only what it queued itself.
            var queue = (Queue<ICommand>)typeof(Workspace).GetField("_postponedCommands", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(workspace);
            var names = queue.Select(c => c.GetType().Name).ToList();
            queue.Clear();
            return names;
        }

        [Fact]
        public void UrlParserTakesAppLinksByHost_IdsLongerThan5_AndSaysWhichTakeOverTheScreen()
        {
            var container = CoreServices.Start();
            var workspace = container.Resolve<Workspace>();
            var parser = new UrlParser(workspace, container.Resolve<SongService>());
            // Ids of five characters or fewer, an unknown host, another scheme, non-links and null
            // are refused, while the host and path match in any case. Some links queue a command
            // without taking over the screen, as the notes import and login do.
            var cases = new (string Link, bool TakesOver, string Command)[]
            {
                ("zendelix://song/abcdef", true, "OpenSongCommand"),
                ("ZENDELIX://SONG/ABCDEF/edit", true, "OpenSongCommand"),
                ("zendelix://song/abcde", false, null),
                ("zendelix://song/new?d={\"tempo\":100}", true, "OpenSongCommand"),
                ("zendelix://song/notes?d=" + Uri.EscapeDataString("[{\"note\":60,\"time\":0,\"code\":144},{\"note\":60,\"time\":500,\"code\":128}]"), false, "OpenSongCommand"),
                ("zendelix://track/abcdef", true, "OpenTrackCommand"),
                ("zendelix://track/new", false, null),
                ("zendelix://style/new", true, "OpenTrackCommand"),
                ("zendelix://drumset/abcdef", true, "OpenTrackCommand"),
                ("zendelix://user/abcdef", true, "OpenUserProfileCommand"),
                ("zendelix://user/alice", false, null),
                ("zendelix://login/x", false, "OpenLoginCommand"),
                ("zendelix://login", false, "OpenLoginCommand"),
                ("zendelix://chord/abcdef", false, null),
                ("http://song/abcdef", false, null),
                ("not a link", false, null),
                (null, false, null),
            };
            foreach (var c in cases)
            {
                // Handle answers whether the link takes over the screen; the link is the failure
                // message so a bad case names itself.
                Assert.True(c.TakesOver == parser.Handle(c.Link), c.Link);
                // A null Command means nothing may be queued; otherwise exactly that one command
                // type is expected.
                Assert.True((c.Command == null ? new string[0] : new[] { c.Command }).SequenceEqual(Queued(workspace)), c.Link);
            }
        }

        /// <summary>A list screen, for the ads its base class places.</summary>
        class AdProbe : SongsListFragment
        {
            /// <summary>
            /// Builds count items with ids "0" to count-1, lets the base class insert its ads and
            /// answers the ids in order, where each ad appears as "_AD_".
            /// </summary>
            public List<string> Place(int count)
            {
                var items = Enumerable.Range(0, count).Select(i => new ListItemDto { Id = i.ToString() }).ToList();
                AddAdItems(items);
                return items.Select(i => i.Id).ToList();
            }
        }

        [Fact]
        public void AnAdFollowsEvery10ItemsForAFreeProfile_NoneForAPro()
        {
            // The probe reads the subscription from the profile in this fresh container, so
            // changing the expiry below switches the ads off and on.
            var profile = CoreServices.Start().Resolve<Profile>();
            var probe = new AdProbe();

            // With nine items there is no ad; with ten an ad follows the tenth, at index 10.
            Assert.DoesNotContain("_AD_", probe.Place(9));
            Assert.Equal(10, probe.Place(10).IndexOf("_AD_"));
            var placed = probe.Place(25);
            // Twenty-five items give 10, ad, 10, ad, 5, so the ads sit at indexes 10 and 21.
            Assert.Equal(new[] { 10, 21 }, Enumerable.Range(0, placed.Count).Where(i => placed[i] == "_AD_"));

            profile.ProExpiration = DateTime.UtcNow.AddDays(30);
            Assert.DoesNotContain("_AD_", probe.Place(25));
            // An expiry at the start of today (UTC) already counts as lapsed, so 25 items come
            // back as 27 entries, two of them ads.
            profile.ProExpiration = DateTime.UtcNow.Date;
            Assert.Equal(27, probe.Place(25).Count);
        }
    }
}
