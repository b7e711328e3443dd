/*
 * Offers to resume autosaved work. A saved song and a saved track are each checked in turn. Each
 * draft found gets its own yes/no prompt and is removed from settings straight away.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using System;
using Android.Content;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix.Commands
{
    public class CheckDraftCommand : BaseUICommand
    {
        public const string DraftSongKey = "draft_song";
        public const string DraftTrackKey = "draft_track";

        /// <summary>
        /// The returned task completes as soon as the prompts are shown; the open commands run
        /// later inside the dialog callbacks, which Execute does not await.
        /// </summary>
        public override Task Execute()
        {
            var draftSong = SettingsManager.GetObject<Song>(DraftSongKey);
            if (draftSong != null)
            {
                Workspace.FormPresenter.ShowYesNoDialog(
                    string.Empty,
                    Localization.GetString("continue_from_autosave"),
                    Localization.GetString("no"),
                    Localization.GetString("yes"),
                    null,
                    async (btn) =>
                    {
                        // Only button index 1 opens the draft; any other result leaves it closed,
                        // and because the key is cleared below, the draft is gone either way.
                        if (btn == 1)
                        {
                            // The lambda has captured draftSong, so clearing the stored key right
                            // after the dialog opens does not affect the song passed here.
                            await RunCommand(new OpenSongCommand(null, song: draftSong), true);
                        }
                    },
                    Context);

                // remove draft even if dialog is dismissed
                SettingsManager.SetObject(DraftSongKey, null);
            }

            // This is checked independently of the song, so when both drafts are saved, two
            // prompts are shown.
            var draftTrack = SettingsManager.GetObject<Track>(DraftTrackKey);
            if (draftTrack != null)
            {
                Workspace.FormPresenter.ShowYesNoDialog(
                    string.Empty,
                    Localization.GetString("continue_from_autosave"),
                    Localization.GetString("no"),
                    Localization.GetString("yes"),
                    null,
                    async (btn) =>
                    {
                        if (btn == 1)
                        {
                            await RunCommand(new OpenTrackCommand(null, track: draftTrack), true);
                        }
                    },
                    Context);

                // remove draft even if dialog is dismissed
                SettingsManager.SetObject(DraftTrackKey, null);
            }

            return Task.FromResult(0);
        }
    }
}
