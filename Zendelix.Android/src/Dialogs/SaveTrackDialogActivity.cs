/*
 * Lets the user edit a track's name, description, tags and private flag and then save the track.
 * When the view is built, the track and a style flag are read under "track_saved" and "is_style",
 * and the fields are filled from the track. Both menu actions go through TrySaveTrack, which
 * checks the name length. CallSaveTrackAsync then copies the fields back into the track and hands
 * it to DataStorageManager.SaveTrack. CloseDialog is the completion callback; it returns Ok with
 * "isTrackNew" and "localId" and finishes the activity.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using Zendelix.Dto;
using Zendelix.Engine;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix.Dialogs
{
	[Activity(Label="@string/save", Theme = "@style/PopupActivityTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class SaveTrackDialogActivity : BaseDialogBarActivity
	{
		public const int stRequestCode = 16;

		private EditText _name;
		private EditText _description;
		private EditText _tags;
		private SwitchCompat _privateRecord;

		private Track _track;
		private Boolean _isStyle;

		protected override void PostOnCreate (Bundle bundle)
		{
			base.PostOnCreate (bundle);

			SupportActionBar.SetDisplayHomeAsUpEnabled (true);

			SetContentView (Resource.Layout.song_details);

			_name = FindViewById<EditText>(Resource.Id.versionName);
			_description = FindViewById<EditText>(Resource.Id.versionDescription);
			_tags = FindViewById<EditText>(Resource.Id.tagsList);
			_privateRecord = FindViewById<SwitchCompat>(Resource.Id.versionPrivate);
			_track = this.GetObjectOnce<Track>("track_saved");
			_isStyle = this.GetObjectOnce<Boolean>("is_style");

			var title = FindViewById<TextView>(Resource.Id.dialogTitle);
			var postIt = FindViewById<TextView>(Resource.Id.post_it);

			// The header shows the style string when the "is_style" flag is set, and the drumset
			// string otherwise.
			var saveTrack = _isStyle ? GetString(Resource.String.style) : GetString(Resource.String.drumset);
			title.Text = saveTrack.ToUpper();
			postIt.Text = postIt.Text.ToUpper();

			if (_track != null)
			{
				_name.Text = StringExtensions.NullIfEmpty(_track.Name);
				_description.Text = StringExtensions.NullIfEmpty(_track.Description);
				_privateRecord.Checked = _track.IsPrivate;
				// Tags are joined with ", ", so tags "rock" and "slow" appear as "rock, slow".
				// CallSaveTrackAsync splits this text back into the same two names.
				_tags.Text = string.Join(", ", _track.Tags.Select(tag => tag.Name).ToList());
			}
		}

		/// <summary>
		/// The track and flag are stored under the keys that PostOnCreate reads, so a recreated
		/// activity finds them again. The text and switch values go into the bundle instead.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			SetOrReplaceObject("track_saved", _track, true);
			SetOrReplaceObject("is_style", _isStyle, true);

			outState.PutString("_name", _name.Text);
			outState.PutString("_description", _description.Text);
			outState.PutString("_tags", _tags.Text);
			outState.PutBoolean("_privateRecord", _privateRecord.Checked);
		}

		/// <summary>
		/// Android calls this after onStart. The user's unsaved edits therefore replace the values
		/// copied from the track when the view was set up.
		/// </summary>
		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);

			_name.Text = savedInstanceState.GetString("_name");
			_description.Text = savedInstanceState.GetString("_description");
			_tags.Text = savedInstanceState.GetString("_tags");
			_privateRecord.Checked = savedInstanceState.GetBoolean("_privateRecord");
		}

		/// <summary>
		/// Every field is copied into _track before the private check. This means an abandoned save
		/// still leaves the edited values on the track object.
		/// </summary>
		private async void CallSaveTrackAsync(bool asNew = false)
		{
			await SystemHelper.RunExclusivelyAsync(async () =>
			{
				_track.Name = _name.Text.Trim();
				_track.Description = StringExtensions.NullIfEmpty(_description.Text);
				// Tags are split on commas, semicolons and spaces, and empty entries are dropped.
				// For example, "rock, slow jam" becomes the three tags "rock", "slow" and "jam".
				_track.Tags = _tags.Text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList().Select(tag => new TagDto { Name = tag }).ToList();
				_track.IsPrivate = _privateRecord.Checked;

				// CreatedBy is only replaced when the profile is authenticated. Otherwise the
				// track keeps whatever creator it already had.
				if (Workspace.Profile.IsAuthenticated)
					_track.CreatedBy = ProfileExtension.ToDto(Workspace.Profile);

				if (_privateRecord.Checked)
				{
					// If CheckWarnIfFree returns true, nothing is saved. The switch is turned back
					// off, the track is made public, and the user must choose save again.
					if (!CheckWarnIfFree())
					{
						_track.IsPrivate = true;
					}
					else
					{
						_privateRecord.Checked = false;
						_track.IsPrivate = false;
						return;
					}
				}
				else
				{
					_track.IsPrivate = false;
				}

				Analytics.TrackEvent(this, "Track Saving " + _track.Type);
				// CloseDialog runs through TrackSavedHandler when the save reports back. asNew is
				// passed through unchanged.
				await DataStorageManager.SaveTrack(_track, new TrackSavedHandler(CloseDialog), this, asNew);
			}, false);
		}

		/// <summary>
		/// Only isNew and localId go into the result intent; savedTrack is not passed to the
		/// caller.
		/// </summary>
		private void CloseDialog(bool isNew, Track savedTrack, int localId)
		{
			KeyboardHelper.HideKeyboard(this);

			using (var intent = new Intent())
			{
				intent.PutExtra("isTrackNew", isNew);
				intent.PutExtra("localId", localId);
				SetResult(Result.Ok, intent);
				Finish();
			}
		}

		public override void OnBackPressed()
		{
			KeyboardHelper.HideKeyboard(this);
			base.OnBackPressed();
		}

		/// <summary>
		/// Disposes the four input views and nulls them. OnOptionsItemSelected checks _name for
		/// null and ignores menu clicks after this has run.
		/// </summary>
		protected override void CleanActivity()
		{
			if (_name != null)
			{
				_name.Dispose();
				_name = null;
			}

			if (_description != null)
			{
				_description.Dispose();
				_description = null;
			}

			if (_tags != null)
			{
				_tags.Dispose();
				_tags = null;
			}

			if (_privateRecord != null)
			{
				_privateRecord.Dispose();
				_privateRecord = null;
			}

			base.CleanActivity();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.save_track, menu);

			// Both menu icons are drawn at 20 dp, converted to pixels.
			menu.FindItem(Resource.Id.action_upload_as).SetIcon(Graphics.Elements.UploadAs(ScreenHelper.DpToPx(20f), null));
			menu.FindItem(Resource.Id.action_upload).SetIcon(Graphics.Elements.Upload(ScreenHelper.DpToPx(20f), null));

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			using (var uploadAs = menu.FindItem(Resource.Id.action_upload_as))
			{
				// Save-as-new is shown only for a track that is not new and is owned by the
				// current user. A null CreatedBy passes a null id to IsCurrentUserOwner.
				uploadAs.SetVisible(!_track.IsNew && IsCurrentUserOwner(_track.CreatedBy?.Id));
			}

			return base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (_name != null)
			{
				var itemId = item.ItemId;

				if (itemId == Resource.Id.action_upload)
				{
					TrySaveTrack(false);
				}
				else if (itemId == Resource.Id.action_upload_as && !CheckWarnIfFree())
				{
					DialogHelper.AreYouSureDialog(this, (s, e) => TrySaveTrack(true), null, Resource.String.save_as_new_confirm, null, null, false, true);
				}
			}

			return base.OnOptionsItemSelected(item);
		}

		private void TrySaveTrack(bool asNew = false)
		{
			// The check uses the untrimmed text: "Jazz" (4 characters) shows the alert, while
			// "Blues" (5) goes on to save.
			if (_name.Text.Length < 5)
			{
				DialogHelper.ShowAlert(this, "", GetString(Resource.String.name_too_short));
				return;
			}

			CallSaveTrackAsync(asNew);
		}
	}
}
