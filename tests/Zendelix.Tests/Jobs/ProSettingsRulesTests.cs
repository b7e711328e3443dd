/*
 * Checks the rules behind the rater, the settings load and save, and the sync's single flight. It
 * drives a started device through the shared helpers of ProSettingsTests, imported with using
 * static. Each test resolves services from the app's Container and reads or writes the rater's
 * preference keys directly to put it in a given state. Those keys end with the app version, so the
 * tests read the version from Workspace before touching them.
 */
using System;
using Android.App;
using Zendelix.Services;
using Xunit;
using static Zendelix.Tests.Jobs.ProSettingsTests;

namespace Zendelix.Tests.Jobs
{
    /// <summary>The rules beneath J46, J47 and J52: the rater's conditions, settings load and save, the sync's single flight.</summary>
    public class ProSettingsRulesTests
    {
        [Fact]
        public void AppRater_NeedsDaysLaunchesAndActions_ShowsForTenMinutes_ThenWaitsAWeek()
        {
            using (var device = StartHome())
            {
                var rater = Container.Instance.Resolve<AppRater>();
                var prefs = Container.Instance.Resolve<ISettingsManager>();
                var version = Container.Instance.Resolve<Workspace>().AppVersion;
                // Calls DoAction with an empty action and returns whether the rater is due. Each
                // call also uses up one action from the stored count.
                Func<bool> ask = () => rater.DoAction(() => { });

                // A first launch loads five actions; each action uses one, due or not.
                Assert.Equal("5", prefs.GetString("rater_action_count_" + version));
                // A fresh count of five goes to four and the prompt is not due yet.
                Assert.False(ask());
                Assert.Equal("4", prefs.GetString("rater_action_count_" + version));
                // Each tuple misses exactly one condition: only four days, launches not above
                // five, or two actions still left. So none may show the prompt.
                foreach (var (days, launches, actions) in new[] { (4, 6, 0), (6, 5, 0), (6, 6, 2) })
                {
                    RaterDue(days, launches, actions);
                    Assert.False(ask());
                }

                // The defaults of six days, six launches and no actions left meet every condition.
                RaterDue();
                Assert.True(ask());
                // Still due on a second ask, because the ten-minute showing window has not ended.
                Assert.True(ask());
                // Moves the shown time eleven minutes back, past the window. The next ask then
                // closes it and stores a launch delay.
                prefs.SetString("rater_rater_shown", DateTime.Now.AddMinutes(-11).ToMilliseconds().ToString());
                Assert.False(ask());
                // The delay is now plus seven days in milliseconds, checked with a one-minute
                // tolerance.
                Assert.InRange(long.Parse(prefs.GetString("rater_launch_delay")), DateTime.Now.AddDays(7).AddMinutes(-1).ToMilliseconds(), DateTime.Now.AddDays(7).ToMilliseconds());
                RaterDue();
                // The counts are due again, but the week's delay still blocks the prompt.
                Assert.False(ask());
            }
        }

        [Fact]
        public void AppRater_NoThenFeedbackMailsAndWaits90Days_DoNotAskAgainWaits60Days()
        {
            using (var device = StartHome())
            {
                var prefs = Container.Instance.Resolve<ISettingsManager>();
                // Answering "Yes!" to the follow-up sends feedback mail and waits 90 days. "Do not
                // ask again" waits 60 days.
                foreach (var (answer, days) in new[] { ("Yes!", 90), ("Do not ask again", 60) })
                {
                    // Clears the delay left by the previous pass so the rater can be due again.
                    prefs.SetString("rater_launch_delay", "0");
                    RaterDue();
                    AfterSave(device);
                    device.Button("No");
                    Assert.Equal("Would you tell us what to improve?", Prompt(device));
                    device.Button(answer);
                    Assert.InRange(long.Parse(prefs.GetString("rater_launch_delay")), DateTime.Now.AddDays(days).AddMinutes(-1).ToMilliseconds(), DateTime.Now.AddDays(days).ToMilliseconds());
                    RaterDue();
                    AfterSave(device);
                    // No dialog this time, since the new delay holds even though the counts are
                    // due.
                    Assert.Null(device.TopDialog);
                }
                // A single outside intent across both passes means only the "Yes!" answer opened
                // mail.
                lock (ActivityManager.OutsideIntents)
                    Assert.Equal("mailto:feedback@app-support.example", Assert.Single(ActivityManager.OutsideIntents).ChosenIntent.DataString);
            }
        }

        [Fact]
        public void Settings_LoadGivesDefaultsOnAFirstRun_ThenWhatWasSaved_ANonePreviewLoadsAsMidi()
        {
            using (var device = StartHome())
            {
                var prefs = Container.Instance.Resolve<ISettingsManager>();
                var localization = Container.Instance.Resolve<ILocalization>();
                // A null value clears the saved settings, so Load sees a first run.
                prefs.SetString("settings", null);
                var settings = new Settings(prefs, localization, false);
                settings.Load();
                Assert.True(settings.IsFirstRun);
                // The first-run defaults are reverb 50, chord type for related chords, and Midi
                // preview.
                Assert.Equal((50, RelatedChordsMode.PrimaryChordType, TrackPreviewMode.Midi), (settings.ReverbLevel, settings.RelatedChordsMode, settings.TrackPreviewMode));

                settings.ReverbLevel = 20;
                settings.SampleRate = 48000;
                settings.Notation = Notation.German;
                settings.ChordsMode = ChordsMode.GuitarChords;
                // None is saved here but reads back as Midi after the load below.
                settings.TrackPreviewMode = TrackPreviewMode.None;
                settings.Save();
                var loaded = new Settings(prefs, localization, false);
                loaded.Load();
                Assert.False(loaded.IsFirstRun);
                Assert.Equal((20, 48000, Notation.German, ChordsMode.GuitarChords, TrackPreviewMode.Midi),
                    (loaded.ReverbLevel, loaded.SampleRate, loaded.Notation, loaded.ChordsMode, loaded.TrackPreviewMode));

                // With the third argument true, Load ignores what was saved and reports a first
                // run with default reverb.
                var testDriven = new Settings(prefs, localization, true);
                testDriven.Load();
                Assert.Equal((true, 50), (testDriven.IsFirstRun, testDriven.ReverbLevel));
            }
        }

        [Fact]
        public void Sync_RunsOnceAtATime_AndSavingWaitsForIt()
        {
            using (var device = StartHome(NewUser()))
            {
                // Starts a sync without waiting, so it is still running for the checks below.
                var first = DataStorageManager.TrySyncLocalItems();
                Assert.True(DataStorageManager.IsSynchronizationActive);
                // A call made while a sync is active returns an already completed task with false.
                var second = DataStorageManager.TrySyncLocalItems();
                Assert.True(second.IsCompleted);
                Assert.False(second.Result);

                var song = new Sequencer.Song { Name = "During sync" };
                // Saving during the sync gives no local id and shows the refusal prompt instead.
                Assert.Equal(-1, Save(device, song));
                Assert.Equal("Saving is not possible while data is synchronizing.", Prompt(device));

                // RunUntil pumps the device until the first sync finishes, which then reports
                // success.
                Assert.True(device.RunUntil(() => first.IsCompleted));
                Assert.True(first.Result);
                Assert.False(DataStorageManager.IsSynchronizationActive);
            }
        }
    }
}
