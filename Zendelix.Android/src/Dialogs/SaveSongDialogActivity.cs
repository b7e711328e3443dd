/*
 * Presents a song's metadata in an editable form and saves it. The Song arrives through
 * GetObjectOnce under the key song_saved and fills the fields. When Android saves instance state,
 * the Song is put back with SetOrReplaceObject, while the typed texts and the switch travel in the
 * bundle. The save and save-as-new menu actions validate the name, copy the fields back into the
 * Song, and hand it to DataStorageManager.SaveSong. SaveSong's callback, CloseDialog, returns the
 * outcome to the calling activity as extras on a Result.Ok intent. CleanActivity disposes the
 * field views.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Zendelix.Helpers;
using Android.Content.PM;
using Zendelix.Dto;
using Android.Support.V7.Widget;
using static Android.Views.ViewGroup;
using Zendelix.Graphics;
using Android.Graphics.Drawables;
using Zendelix.Helper;
using Zendelix.Sequencer;
using Zendelix.Engine;
using System.Linq;

namespace Zendelix.Dialogs
{
    /// <summary>
    /// Orientation and screen-size changes are handled by the running activity instead of
    /// recreating it, so typed text survives rotation without a restore.
    /// </summary>
    [Activity(Label = "@string/save", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Theme = "@style/PopupActivityTheme")]
    public class SaveSongDialogActivity : BaseDialogBarActivity
    {
        public const int ssRequestCode = 15;

        public delegate void SongSavedHandler(bool isNew, bool isRemix);

        private EditText _name;
        private EditText _description;
        private EditText _tags;
        private EditText _album;
        private EditText _artist;
        private EditText _styles;
        private EditText _copyright;
        private EditText _year;
        private SwitchCompat _privateRecord;

        /// <summary>
        /// The song being edited. It is written to only when a save starts, so leaving with back
        /// keeps it as received.
        /// </summary>
        private Song _song;

        protected override void PostOnCreate(Bundle bundle)
        {
            base.PostOnCreate(bundle);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SetContentView(Resource.Layout.save_song_activity);
            _name = FindViewById<EditText>(Resource.Id.song_name_value);
            _description = FindViewById<EditText>(Resource.Id.song_desc_value);
            _tags = FindViewById<EditText>(Resource.Id.song_tags_value);
            _album = FindViewById<EditText>(Resource.Id.song_album_value);
            _artist = FindViewById<EditText>(Resource.Id.song_artist_value);
            _styles = FindViewById<EditText>(Resource.Id.song_styles_value);
            _copyright = FindViewById<EditText>(Resource.Id.song_copyright_value);
            _year = FindViewById<EditText>(Resource.Id.song_year_value);
            _privateRecord = FindViewById<SwitchCompat>(Resource.Id.song_private_value);

            TextView chrLabel = FindViewById<TextView>(Resource.Id.song_copyright_label);
            TextView albumLabel = FindViewById<TextView>(Resource.Id.song_album_label);
            TextView yearLabel = FindViewById<TextView>(Resource.Id.song_year_label);
            
            chrLabel.Text = chrLabel.Text.ToUpper();
            albumLabel.Text = albumLabel.Text.ToUpper();
            yearLabel.Text = yearLabel.Text.ToUpper();

            // The object is taken once under this key, and OnSaveInstanceState puts it back under
            // the same key so a recreated activity can take it again. When none is found, the
            // fields stay empty.
            _song = GetObjectOnce<Song>("song_saved");

            if (_song != null)
            {
                this._name.Text = _song.Name.NullIfEmpty();
                this._description.Text = _song.Description.NullIfEmpty();
                this._album.Text = _song.Album.NullIfEmpty();
                this._artist.Text = _song.Artist.NullIfEmpty();
                this._styles.Text = _song.Style.NullIfEmpty();
                this._copyright.Text = _song.Copyright.NullIfEmpty();
                this._year.Text = _song.Year.NullIfEmpty();
                this._privateRecord.Checked = _song.IsPrivate;
                // Tags are shown as one comma-separated line, and CallSaveSongAsync splits that
                // text back into TagDto items.
                this._tags.Text = string.Join(", ", _song.Tags.Select(tag => tag.Name).ToList());
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The song goes through the shared object store rather than the bundle; only the field
            // texts and the switch state are written to outState.
            SetOrReplaceObject("song_saved", this._song, true);
            outState.PutString("_name", this._name.Text);
            outState.PutString("_description", this._description.Text);
            outState.PutString("_album", this._album.Text);
            outState.PutString("_artist", this._artist.Text);
            outState.PutString("_styles", this._styles.Text);
            outState.PutString("_copyright", this._copyright.Text);
            outState.PutString("_year", this._year.Text);
            outState.PutString("_tags", this._tags.Text);
            outState.PutBoolean("_privateRecord", this._privateRecord.Checked);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            // Restored texts overwrite the fields, so edits made before recreation replace the
            // values that PostOnCreate copied from the song.
            this._name.Text = savedInstanceState.GetString("_name");
            this._description.Text = savedInstanceState.GetString("_description");
            this._album.Text = savedInstanceState.GetString("_album");
            this._artist.Text = savedInstanceState.GetString("_artist");
            this._styles.Text = savedInstanceState.GetString("_styles");
            this._copyright.Text = savedInstanceState.GetString("_copyright");
            this._year.Text = savedInstanceState.GetString("_year");
            this._tags.Text = savedInstanceState.GetString("_tags");
            this._privateRecord.Checked = savedInstanceState.GetBoolean("_privateRecord");
        }

        /// <summary>
        /// Being async void, this cannot be awaited by TrySaveSong, and an exception inside is not
        /// returned to the caller. The work runs inside SystemHelper.RunExclusivelyAsync.
        /// </summary>
        private async void CallSaveSongAsync(bool asNew = false)
        {
            await SystemHelper.RunExclusivelyAsync(async () =>
            {
                this._song.Name = this._name.Text.Trim();
                this._song.Description = this._description.Text.NullIfEmpty();
                // Tags are split on commas, semicolons and spaces, with empty pieces dropped. So
                // "rock, live;demo" becomes rock, live and demo, and a tag typed with a space
                // becomes two tags.
                this._song.Tags = this._tags.Text.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList().Select(tag => new TagDto() { Name = tag }).ToList();
                this._song.Album = this._album.Text.NullIfEmpty();
                this._song.Artist = this._artist.Text.NullIfEmpty();
                this._song.Style = this._styles.Text.NullIfEmpty();
                this._song.Copyright = this._copyright.Text.NullIfEmpty();
                this._song.Year = this._year.Text.NullIfEmpty();
                this._song.IsPrivate = this._privateRecord.Checked;
                
                // For a user who is not authenticated, CreatedBy keeps whatever the song already
                // held.
                if (Workspace.Profile.IsAuthenticated)
                {
                    this._song.CreatedBy = Workspace.Profile.ToDto();
                }

                // Private saves pass through CheckWarnIfFree. When it returns true, the switch is
                // turned off and the method returns before SaveSong, so nothing is saved, though
                // the other field values already copied into _song remain.
                if (this._privateRecord.Checked)
                {
                    if (!CheckWarnIfFree()) this._song.IsPrivate = true;
                    else
                    {
                        this._privateRecord.Checked = false;
                        this._song.IsPrivate = false;
                        return;
                    }
                }
                else
                    this._song.IsPrivate = false;

                global::Zendelix.Helper.Analytics.TrackEvent(this, "Song Saving");

                // CloseDialog is passed as the completion callback, and asNew is forwarded
                // unchanged.
                await DataStorageManager.SaveSong(this._song, this.CloseDialog, this, asNew);
            });
        }

        /// <summary>
        /// Reports the save to the caller. The keyboard is hidden first; then isNew, isRemix and
        /// localId go back as extras with Result.Ok before the activity finishes.
        /// </summary>
        private void CloseDialog(bool isNew, bool isRemix, SongDto newSong, int localId)
        {
            KeyboardHelper.HideKeyboard(this);

            using (Intent intent = new Intent())
            {
                intent.PutExtra("isSongNew", isNew);
                intent.PutExtra("isSongRemix", isRemix);
                intent.PutExtra("localId", localId);
                this.SetResult(Result.Ok, intent);
                this.Finish();
            }
        }

        public override void OnBackPressed()
        {
            KeyboardHelper.HideKeyboard(this);
            base.OnBackPressed();
        }

        /// <summary>
        /// Disposes each field view and nulls it. OnOptionsItemSelected tests _name for null, so
        /// menu actions arriving after this do nothing.
        /// </summary>
        protected override void CleanActivity()
        {
            if (this._name != null)
            {
                this._name.Dispose();
                this._name = null;
            }
            if (this._description != null)
            {
                this._description.Dispose();
                this._description = null;
            }
            if (this._tags != null)
            {
                this._tags.Dispose();
                this._tags = null;
            }
            if (this._album != null)
            {
                this._album.Dispose();
                this._album = null;
            }
            if (this._artist != null)
            {
                this._artist.Dispose();
                this._artist = null;
            }
            if (this._styles != null)
            {
                this._styles.Dispose();
                this._styles = null;
            }
            if (this._copyright != null)
            {
                this._copyright.Dispose();
                this._copyright = null;
            }
            if (this._year != null)
            {
                this._year.Dispose();
                this._year = null;
            }
            if (this._privateRecord != null)
            {
                this._privateRecord.Dispose();
                this._privateRecord = null;
            }

            base.CleanActivity();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.save_song_menu, menu);
            // Both menu icons are drawn by Elements at 20 dp, converted to pixels.
            menu.FindItem(Resource.Id.action_save_song_as_new).SetIcon(Elements.UploadAs(ScreenHelper.DpToPx(20)));
            menu.FindItem(Resource.Id.action_save_song).SetIcon(Elements.Upload(ScreenHelper.DpToPx(20)));
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            using (var actionSaveSongAsNew = menu.FindItem(Resource.Id.action_save_song_as_new))
            {
                // Save-as-new is offered only for a song that already exists and whose creator id
                // matches the current user. A song with no CreatedBy passes null to
                // IsCurrentUserOwner.
                actionSaveSongAsNew.SetVisible(!this._song.IsNew && this.IsCurrentUserOwner(this._song.CreatedBy != null ? this._song.CreatedBy.Id : null));
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (this._name != null)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.action_save_song:
                        TrySaveSong();
                        break;
                    case Resource.Id.action_save_song_as_new:
                        // Save-as-new runs only when CheckWarnIfFree returns false, and then only
                        // after the user confirms the warning dialog. The negative choice is given
                        // null and does nothing.
                        if (!CheckWarnIfFree())
                        {
                            DialogHelper.AreYouSureDialog(this, (s, e) =>
                            {
                                TrySaveSong(true);
                            }, null, Resource.String.message_save_as_new_warn);
                        }
                        break;
                }
            }

            // Every item, whether handled above or not, is also passed to the base implementation.
            return base.OnOptionsItemSelected(item);
        }

        private void TrySaveSong(bool asNew = false)
        {
            // Names shorter than Constants.MIN_NAME_LENGTH are rejected with an alert and nothing
            // is saved; otherwise the save starts without being awaited.
            if (this._name.Text.Length < Constants.MIN_NAME_LENGTH)
            {
                DialogHelper.ShowAlert(this, "", GetString(Resource.String.error_short_name));
            }
            else
            {
                CallSaveSongAsync(asNew);
            }
        }
    }
}
