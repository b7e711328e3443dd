/*
 * Hosts a two-page track editor: an editor page and an info/comments page in a pager that cannot
 * be swiped, switched through action bar tabs, plus an editor menu fragment in its own container.
 * PostOnCreate reads the track, parent song and flags from the intent, builds the pager adapter
 * and menu fragment, loads the first section, adds the two tabs, registers a broadcast receiver
 * and starts an asynchronous vote lookup. Edit mode, toggled from the options menu, sets the
 * action bar navigation mode, the autosave timer and which menu items show. A song preview dims
 * and disables the editor until the player leaves the Playing state. CleanActivity unhooks and
 * disposes the views, receiver and client that creation set up.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.View;
using Android.Views;
using Android.Widget;
using Zendelix.Adapters;
using Zendelix.Commands;
using Zendelix.Dto;
using Zendelix.Enums;
using Zendelix.Fragments;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Helper;
using Zendelix.Sequencer;
using Zendelix.Services;
using DialogClickEventArgs = Android.Content.DialogClickEventArgs;
using Zendelix.UI;
using Zendelix.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using Android.Runtime;
using ActionBar = Android.Support.V7.App.ActionBar;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace Zendelix.Activities
{
	[Activity(Theme = "@style/MyTheme")]
	public class TrackEditorBaseActivity : BaseBarActivity, ActionBar.ITabListener, IVerifyChanges, IEditable, ViewPager.IOnPageChangeListener, ISavable, IZoomableContainer
	{
		public const int teRequestCode = 14;

		/// <summary>
		/// Green tint for the like icon when the track is liked, and for the drum settings icon.
		/// </summary>
		private static readonly EngineColor vmVotesActiveColor = new EngineColor(92, 194, 118, 255);

		private const float actionItemSize = 20f;

		/// <summary>
		/// Base URI; OnStart and OnStop append the track's Url to it to build the app-indexing view
		/// action.
		/// </summary>
		private static readonly Android.Net.Uri APP_URI_TRACK = Android.Net.Uri.Parse(string.Format("android-app://{0}/zendelix/track/", "com.zendelix.android"));

		private static readonly Android.Net.Uri WEB_URL_TRACK = Android.Net.Uri.Parse(string.Format("{0}/tracks/", "https://www.zendelix.com"));

		/// <summary>
		/// Used for the tab title only when _track is null.
		/// </summary>
		protected TrackType _trackType;

		protected bool _isDisposed;

		protected Track _track;

		protected Section _section;

		protected bool _startWithEditMode;

		protected bool _editEnabled;

		protected bool _canSave;

		/// <summary>
		/// When true, autosave writes the parent song, the vote lookup and like item are skipped,
		/// and back navigation does not ask about unsaved changes.
		/// </summary>
		protected bool _isInSong;

		protected bool _liked;

		/// <summary>
		/// When set and an activity result with code 31 comes back Ok, the editor fragment is
		/// reloaded and the tempo slider resynced, then this is cleared.
		/// </summary>
		protected bool _signatureOpened;

		/// <summary>
		/// True from the start of PreviewSong until SongPreviewStateChanged sees the player leave
		/// Playing.
		/// </summary>
		protected bool _songPreviewActive;

		protected EditorUIMode _uiMode;

		protected TrackEditorBaseAdapter _tabAdapter;

		protected ViewPagerEx _viewPager;

		protected FrameLayout _menuContainer;

		protected EditorMenuFragment _editorMenuFrag;

		protected LinearLayout _activityRootContainer;

		protected GoogleApiClient _apiClient;

		protected TrackSavedBroadcastReceiver _trackSavedReceiver;

		protected IntentFilter _trackSavedIntentFilter;

		/// <summary>
		/// A track counts as present only if it has a server Id; this decides whether the info tab
		/// shows a comment count and whether the comments layout is shown.
		/// </summary>
		private bool TrackIsPresent
		{
			get
			{
				return this._track != null && this._track.Id != null;
			}
		}

		public LinearLayout ActivityRootContainer
		{
			get
			{
				return this._activityRootContainer;
			}
			set
			{
				this._activityRootContainer = value;
			}
		}

		public Track Track
		{
			get
			{
				return this._track;
			}
			set
			{
				this._track = value;
			}
		}

		public Section Section
		{
			get
			{
				return this._section;
			}
			set
			{
				this._section = value;
			}
		}

		public bool StartWithEditMode
		{
			get
			{
				return this._startWithEditMode;
			}
		}

		public bool EditEnabled
		{
			get
			{
				return this._editEnabled;
			}
			set
			{
				this._editEnabled = value;
			}
		}

		public bool CanSave
		{
			get
			{
				return this._canSave;
			}
			set
			{
				this._canSave = value;
			}
		}

		public EditorUIMode UIMode
		{
			get
			{
				return this._uiMode;
			}
		}

		public EditorMenuFragment EditorMenu
		{
			get
			{
				return this._editorMenuFrag;
			}
		}

		public FrameLayout MenuContainer
		{
			get
			{
				return this._menuContainer;
			}
		}

		public Song ParentSong
		{
			get;
			set;
		}

		public InfoFragment InfoFragment
		{
			get
			{
				return this._tabAdapter.InfoFragment;
			}
		}

		public bool EditMode
		{
			get;
			set;
		}

		/// <summary>
		/// The vote count moves by one only when the value actually changes. Example: Votes 5 and
		/// Liked false, setting true gives 6; setting true again leaves 6. InitVotes writes _liked
		/// directly, so the server's status never alters the count.
		/// </summary>
		public bool Liked
		{
			get
			{
				return this._liked;
			}
			set
			{
				if (this._liked != value)
				{
					this._liked = value;
					if (this._liked)
					{
						this._track.Votes += 1L;
					}
					else
					{
						this._track.Votes -= 1L;
					}
				}
			}
		}

		public bool IsSignatureOpened
		{
			get
			{
				return this._signatureOpened;
			}
			set
			{
				this._signatureOpened = value;
			}
		}

		public Action ChangesMade
		{
			get;
			set;
		}

		/// <summary>
		/// When true for a standalone track, back navigation asks for confirmation. It is set from
		/// the verifyBackNavigation extra, on entering edit mode and on an Ok result for code 31,
		/// and cleared by HandleTrackSaved.
		/// </summary>
		public bool WasChanged
		{
			get;
			set;
		}

		public bool ShouldVerifyChanges
		{
			get;
			set;
		}

		/// <summary>
		/// DrumKit maps to the drums title, Guitar to the guitar title, and every other type to the
		/// instrument title.
		/// </summary>
		private string GetTabTitle()
		{
			TrackType trackType;
			if (this._track != null)
			{
				trackType = this._track.Type;
			}
			else
			{
				trackType = this._trackType;
			}
			TrackType trackType2 = trackType;
			if (trackType2 != TrackType.DrumKit)
			{
				if (trackType2 != TrackType.Guitar)
				{
					return base.GetString(Resource.String.track_type_instrument);
				}
				return base.GetString(Resource.String.track_type_guitar);
			}
			return base.GetString(Resource.String.track_type_drums);
		}

		protected override void PreOnCreate(Android.OS.Bundle savedInstanceState)
		{
			// Marks this activity as one that uses the shared player.
			this._hasPlayer = true;
		}

		/// <summary>
		/// The order matters: the adapter and menu fragment need the track before LoadSection, and
		/// the info fragment must exist before its CommentsUpdated event is hooked.
		/// </summary>
		protected override void PostOnCreate(Android.OS.Bundle savedInstanceState)
		{
			this._apiClient = new GoogleApiClient.Builder(this).AddApi(Android.Gms.AppIndexing.AppIndex.APP_INDEX_API).Build();
			this.SetContentView(Resource.Layout.activity_track_editor_base);
			base.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			// The track must have at least one section, because Sections[0] is read below.
			Track track = base.GetObjectOnce<Track>("track");
			this.ParentSong = base.GetObjectOnce<Song>("parentSong");
			// OnSaveInstanceState rewrites this extra with the current EditMode, so a recreated
			// activity restores the mode the user was in.
			this.EditMode = (this._startWithEditMode = this.Intent.GetBooleanExtra("startWithEditMode", false));
			// Mode 2 is tab navigation and 0 is standard, so the tabs are hidden while editing.
			base.SupportActionBar.NavigationMode = (this._startWithEditMode ? 0 : 2);
			this._editEnabled = this.Intent.GetBooleanExtra("editEnabled", true);
			this._editEnabled = true;
			this._canSave = this.Intent.GetBooleanExtra("canSave", true);
			this._isInSong = this.Intent.GetBooleanExtra("isInSong", false);
			// The int extra is cast to the enum and defaults to 2 when absent.
			this._uiMode = (EditorUIMode)this.Intent.GetIntExtra("editorType", 2);
			this.WasChanged = this.Intent.GetBooleanExtra("verifyBackNavigation", false);
			this._activityRootContainer = base.FindViewById<LinearLayout>(Resource.Id.root_container);
			this._tabAdapter = new TrackEditorBaseAdapter(this.SupportFragmentManager, this._uiMode, track);
			this._viewPager = base.FindViewById<ViewPagerEx>(Resource.Id.pager);
			this._viewPager.Adapter = this._tabAdapter;
			this._viewPager.AddOnPageChangeListener(this);
			// Pages change only through the tabs or SetActiveTab.
			this._viewPager.CanSwipe = false;
			this._menuContainer = base.FindViewById<FrameLayout>(Resource.Id.menu_container);
			this._editorMenuFrag = new EditorMenuFragment(track, this._uiMode);
			this._editorMenuFrag.SetTrack(track, track.Sections[0]);
			if (this._isInSong)
			{
				this._editorMenuFrag.PassSong(this.ParentSong);
			}
			this.SupportFragmentManager.BeginTransaction().Add(Resource.Id.menu_container, this._editorMenuFrag).Commit();
			// If the editor fragment or its container is not yet there, LoadSection only records
			// the track and section and hooks Changed.
			this.LoadSection(track, track.Sections[0]);
			ActionBar.Tab tab = base.SupportActionBar.NewTab();
			tab.SetText(this.GetTabTitle());
			tab.SetTabListener(this);
			base.SupportActionBar.AddTab(tab);
			// For a track with a server Id, " ({0})" is appended and filled with the comment
			// count, so 3 comments gives the info text followed by " (3)". Tab index 1 is this
			// info tab, and HandleCommentsUpdated rebuilds it in the same way.
			string text = base.GetString(Resource.String.track_type_info_entire) + (this.TrackIsPresent ? " ({0})" : "");
			ActionBar.Tab tab2 = base.SupportActionBar.NewTab();
			tab2.SetText(this.TrackIsPresent ? string.Format(text, track.Comments) : text);
			tab2.SetTabListener(this);
			base.SupportActionBar.AddTab(tab2);
			this._tabAdapter.InfoFragment.CommentsUpdated += new InfoFragment.CommentsUpdatedHandler(this.HandleCommentsUpdated);
			this._trackSavedReceiver = new TrackSavedBroadcastReceiver();
			this._trackSavedIntentFilter = new IntentFilter("com.zendelix.NEW_TRACK_SAVED");
			// Unregistered in CleanActivity.
			this.RegisterReceiver(this._trackSavedReceiver, this._trackSavedIntentFilter);
			// Fire-and-forget: the vote status arrives later and then refreshes the options menu.
			this.InitVotes();
		}

		protected override void OnResume()
		{
			// The autosave timer runs only while editing.
			if (this.EditMode)
			{
				this.SwitchSavingTimer(true);
			}
			if (this._editorMenuFrag != null)
			{
				this._editorMenuFrag.Appeared(true);
			}
			base.OnResume();
		}

		protected override void OnPause()
		{
			// Removing a handler that was never added has no effect, so this is safe whether or
			// not a preview is running.
			base.Player.StateChanged -= new EventHandler<EventArgs>(this.SongPreviewStateChanged);
			this.SwitchSavingTimer(false);
			if (this._editorMenuFrag != null)
			{
				this._editorMenuFrag.Appeared(false);
			}
			base.OnPause();
		}

		/// <summary>
		/// Zoom gestures act on the main list of the track editor container.
		/// </summary>
		public IZoomable GetZoomableContainer()
		{
			return this._tabAdapter.TrackEditorFragment.EditorContainer.MainListBase;
		}

		/// <summary>
		/// Inside a song, the whole parent song is stored as the draft_song setting; otherwise the
		/// track alone is stored as draft_track.
		/// </summary>
		protected override void AutosaveRefreshingFunction(object sender, ElapsedEventArgs e)
		{
			if (this._isInSong)
			{
				base.Resolve<ISettingsManager>().SetObject("draft_song", this.ParentSong);
				return;
			}
			base.Resolve<ISettingsManager>().SetObject("draft_track", this._track);
		}

		protected override void CleanAutosaveDraft()
		{
			base.Resolve<ISettingsManager>().SetObject("draft_track", null);
		}

		/// <summary>
		/// Runs only for a standalone track with a server Id. A null response is treated as not
		/// liked, and nothing is touched if the activity was destroyed during the await.
		/// </summary>
		private async void InitVotes()
		{
			if (!this._isInSong && !string.IsNullOrEmpty(this._track.Id))
			{
				ViewStatusDto viewStatusDto = await base.Resolve<Zendelix.Services.ServiceClient>().ViewTrack(this._track.Id);
				if (!this._isDestroyed)
				{
					if (viewStatusDto != null)
					{
						this._liked = viewStatusDto.IsVoted;
					}
					else
					{
						this._liked = false;
					}
					this.SupportInvalidateOptionsMenu();
				}
			}
		}

		/// <summary>
		/// The count argument is not read; the number comes from InfoFragment.CommentsCount, or 0
		/// when that fragment is null.
		/// </summary>
		private void HandleCommentsUpdated(long count)
		{
			string text = base.GetString(Resource.String.track_type_info_entire) + (this.TrackIsPresent ? " ({0})" : "");
			base.SupportActionBar.GetTabAt(1).SetText(this.TrackIsPresent ? string.Format(text, (this._tabAdapter.InfoFragment != null) ? this._tabAdapter.InfoFragment.CommentsCount : 0L) : text);
			base.Resolve<Workspace>().RunCommand(new TryShowAppraterCommand(null), this, true);
		}

		/// <summary>
		/// The previous section's Changed handler is removed first, so only the current section
		/// drives SectionChanged. The player preloads the track each time.
		/// </summary>
		public virtual void LoadSection(Track track, Section s)
		{
			if (this._section != null)
			{
				this._section.Changed -= new EventHandler<EventArgs>(this.SectionChanged);
			}
			this._track = track;
			this._section = s;
			this.Resolve<Player>().Preload(this._track);
			s.Changed += new EventHandler<EventArgs>(this.SectionChanged);
			if (this._tabAdapter.TrackEditorFragment != null && this._tabAdapter.TrackEditorFragment.EditorContainer != null)
			{
				this.EditorMenu.SetTrack(this._track, this._section);
				this._tabAdapter.TrackEditorFragment.EditorContainer.ShowSection(this._track, s);
				if (this.EditorMenu != null)
				{
					// The title is a string resource looked up by name: a section type named X
					// uses "section_X".
					this.EditorMenu.SetRightButtonTitle(this.GetString("section_" + s.Type.ToString()));
				}
			}
		}

		/// <summary>
		/// The sender is cast to Section, so this handler must only be attached to Section.Changed.
		/// </summary>
		protected void SectionChanged(object sender, EventArgs e)
		{
			this.EditorMenu.SetRightButtonTitle(this.GetString("section_" + ((Section)sender).Type.ToString()));
			this._tabAdapter.TrackEditorFragment.EditorContainer.ApplySectionChanged();
		}

		public void ShowCopyDeleteMenu(PointF point)
		{
			// The editor fragment acts as the action mode callback; CancelEventsCopy finishes that
			// mode.
			base.StartSupportActionMode(this._tabAdapter.TrackEditorFragment);
		}

		public void CancelEventsCopy()
		{
			if (this._tabAdapter.TrackEditorFragment.ActionMode != null)
			{
				this._tabAdapter.TrackEditorFragment.ActionMode.Finish();
			}
		}

		protected virtual void UpdateLayout()
		{
			// Same mapping as in PostOnCreate: tabs only outside edit mode.
			base.SupportActionBar.NavigationMode = (this.EditMode ? 0 : 2);
		}

		/// <summary>
		/// Declared async void, so the player stop awaited in case 31 finishes before the reload,
		/// but callers do not wait for it.
		/// </summary>
		protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			int num = requestCode;
			switch (num)
			{
			case 11:
				if (data != null)
				{
					// The section index defaults to 0 when the extra is missing.
					int index = data.GetIntExtra("sectionIdx", 0);
					this.LoadSection(this._track, this._track.Sections[index]);
				}
				break;
			case 16:
				if (resultCode == Result.Ok)
				{
					this.HandleTrackSaved(data.GetBooleanExtra("isTrackNew", false), data.GetIntExtra("localId", 0));
				}
				break;
			case 9006:
				if (this._editorMenuFrag != null)
				{
					// The result code is passed to the menu fragment as an int.
					this._editorMenuFrag.OnActivityResult(requestCode, (int)resultCode, data);
				}
				break;
			case 17:
				if (resultCode == Result.Ok)
				{
					this.SoloSettingsSaved();
				}
				break;
			case 31:
				if (resultCode == Result.Ok)
				{
					this.WasChanged = true;
					// A running player is stopped before the editor is reloaded.
					if (this.Player.State == PlayerState.Playing || this.Player.State == PlayerState.Stopping)
					{
						await this.Player.Stop();
					}
					if (this._signatureOpened)
					{
						this._tabAdapter.TrackEditorFragment.Reload();
						if (this._editorMenuFrag != null)
						{
							// The tempo slider is updated only when the track has a tempo value.
							if (this.Track.Tempo.HasValue)
							{
								this._editorMenuFrag.TempoSliderValue = this.Track.Tempo.Value;
							}
						}
						this._signatureOpened = false;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Clearing WasChanged means back navigation no longer prompts. The result is set to Ok
		/// only for a new track or a positive local id; isNew false with localId 0 leaves the
		/// result untouched.
		/// </summary>
		public void HandleTrackSaved(bool isNew, int localId = 0)
		{
			this.WasChanged = false;
			base.Title = (this._track.Name ?? "");
			this._tabAdapter.InfoFragment.Reload(this._track);
			this.SupportInvalidateOptionsMenu();
			base.Resolve<Workspace>().RunCommand(new TryShowAppraterCommand(null), this, true);
			if (isNew || localId > 0)
			{
				base.SetResult(Result.Ok);
			}
		}

		private void SoloSettingsSaved()
		{
			// Refreshes the drums editor's left panel and layout only when its container exists.
			if (this._tabAdapter.DrumsEditorFragment.EditorContainer != null)
			{
				this._tabAdapter.DrumsEditorFragment.EditorContainer.LoadLeftPanel();
				this._tabAdapter.DrumsEditorFragment.EditorContainer.RefreshContainerLayout(false);
			}
		}

		/// <summary>
		/// State is written into the activity's own Intent extras rather than outState, so that
		/// PostOnCreate and OnStart read it back after recreation. Each key is removed before being
		/// put.
		/// </summary>
		protected override void OnSaveInstanceState(Android.OS.Bundle outState)
		{
			Android.OS.Bundle extras = this.Intent.Extras;
			extras.Remove("startWithEditMode");
			extras.PutBoolean("startWithEditMode", this.EditMode);
			extras.Remove("isInfoTabFirst");
			// True when the pager is on the info page; OnStart then switches back to it.
			extras.PutBoolean("isInfoTabFirst", this._viewPager.CurrentItem == 1);
			this.Intent.ReplaceExtras(extras);
			// Stored under the same keys GetObjectOnce reads in PostOnCreate.
			this.SetOrReplaceObject("track", this._track, true);
			this.SetOrReplaceObject("parentSong", this.ParentSong, true);
		}

		protected override void OnStart()
		{
			base.OnStart();
			// The playhead markers are resynced only while the player is not stopped; the chords
			// marker may be absent.
			if (this._tabAdapter.TrackEditorFragment != null && this._tabAdapter.TrackEditorFragment.EditorContainer != null && this.Player.State != PlayerState.Stopped)
			{
				this._tabAdapter.TrackEditorFragment.EditorContainer.PlayingPosition.SyncCurrPosition();
				this._tabAdapter.TrackEditorFragment.EditorContainer.PlayingPositionRuller.SyncCurrPosition();
				this._tabAdapter.TrackEditorFragment.EditorContainer.PlayingPositionChords?.SyncCurrPosition();
			}
			if (this._tabAdapter.TrackEditorFragment.EditorContainer != null)
			{
				this._tabAdapter.TrackEditorFragment.EditorContainer.Appeared(true);
			}
			// Restores the info tab saved by OnSaveInstanceState.
			if (this.Intent.GetBooleanExtra("isInfoTabFirst", false))
			{
				this.SetActiveTab(1);
			}
			// App indexing runs only for deep-link launches: the client connects and a view action
			// is started, named from the title and pointing at the base URIs plus the track's Url.
			if (this._isDeepLink)
			{
				this._apiClient.Connect();
				string name = string.Format("Zendelix: {0}", base.Title);
				Android.Net.Uri appUri = Android.Net.Uri.Parse(TrackEditorBaseActivity.APP_URI_TRACK?.ToString() + this._track.Url);
				Android.Net.Uri webUrl = Android.Net.Uri.Parse(TrackEditorBaseActivity.WEB_URL_TRACK?.ToString() + this._track.Url);
				Android.Gms.AppIndexing.Action viewAction = Android.Gms.AppIndexing.Action.NewAction("http://schema.org/ViewAction", name, webUrl, appUri);
				Android.Gms.AppIndexing.AppIndex.AppIndexApi.Start(this._apiClient, viewAction);
			}
		}

		protected override void OnStop()
		{
			if (this._tabAdapter != null)
			{
				// Hides the editor container again when the activity leaves the screen.
				this._tabAdapter.TrackEditorFragment.EditorContainer.Appeared(false);
			}
			if (this._isDeepLink)
			{
				// The view action is rebuilt from the same title and Url, so it matches the one
				// started in OnStart; then the client disconnects.
				string name = string.Format("Zendelix: {0}", base.Title);
				Android.Net.Uri appUri = Android.Net.Uri.Parse(TrackEditorBaseActivity.APP_URI_TRACK?.ToString() + this._track.Url);
				Android.Net.Uri webUrl = Android.Net.Uri.Parse(TrackEditorBaseActivity.WEB_URL_TRACK?.ToString() + this._track.Url);
				Android.Gms.AppIndexing.Action viewAction = Android.Gms.AppIndexing.Action.NewAction("http://schema.org/ViewAction", name, webUrl, appUri);
				Android.Gms.AppIndexing.AppIndex.AppIndexApi.End(this._apiClient, viewAction);
				this._apiClient.Disconnect();
			}
			base.OnStop();
		}

		protected override void OnOrientationChanged(bool isLandscape)
		{
			base.OnOrientationChanged(isLandscape);
			// While a song preview runs, only the preview handler is detached; otherwise the base
			// hook keeps the player from stopping on rotation.
			if (this._songPreviewActive)
			{
				base.Player.StateChanged -= new EventHandler<EventArgs>(this.SongPreviewStateChanged);
				return;
			}
			this.PreventPlayerAutostop();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Every icon is drawn at 20 dp. The drum settings item reuses the piano icon tinted
			// with the votes color, and each item wrapper is disposed after use.
			this.MenuInflater.Inflate(Resource.Menu.tracked_editor_menu, menu);
			using (IMenuItem menuItem = menu.FindItem(Resource.Id.action_copy))
			{
				menuItem.SetIcon(Elements.Clean(ScreenHelper.DpToPx(20f)));
			}
			using (IMenuItem menuItem2 = menu.FindItem(Resource.Id.action_edit))
			{
				menuItem2.SetIcon(Elements.Edit(ScreenHelper.DpToPx(20f)));
			}
			using (IMenuItem menuItem3 = menu.FindItem(Resource.Id.action_done))
			{
				menuItem3.SetIcon(Elements.Done(ScreenHelper.DpToPx(20f), null));
			}
			using (IMenuItem menuItem4 = menu.FindItem(Resource.Id.action_listen))
			{
				menuItem4.SetIcon(Elements.Headphones(ScreenHelper.DpToPx(20f), null));
			}
			using (IMenuItem menuItem5 = menu.FindItem(Resource.Id.action_stop))
			{
				menuItem5.SetIcon(Elements.Stop(ScreenHelper.DpToPx(20f), null));
			}
			using (IMenuItem menuItem6 = menu.FindItem(Resource.Id.action_instrument))
			{
				menuItem6.SetIcon(Elements.Piano(ScreenHelper.DpToPx(20f), null));
			}
			using (IMenuItem menuItem7 = menu.FindItem(Resource.Id.action_drumsettings))
			{
				menuItem7.SetIcon(Elements.Piano(ScreenHelper.DpToPx(20f), new Android.Graphics.Color?(TrackEditorBaseActivity.vmVotesActiveColor.ToAndroidColor())));
			}
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// flag is solo mode; flag2 is edit mode on the editor page; flag3 is the drums piano
			// roll being visible. Example: solo, page 0, editing, piano roll shown gives
			// instrument hidden, drum settings visible, and Done and Listen disabled and grey.
			bool flag = this._uiMode == EditorUIMode.Solo;
			bool flag2 = this._viewPager.CurrentItem != 1 && this.EditMode;
			bool flag3 = this._tabAdapter.DrumsEditorFragment != null && this._tabAdapter.DrumsEditorFragment.IsPianoRollVisible;
			bool flag4 = flag & flag2 && !flag3;
			// The instrument and listen items are enabled only inside a song while the player is
			// not playing.
			bool flag5 = this._isInSong && this.Player.State != PlayerState.Playing;
			using (IMenuItem menuItem = menu.FindItem(Resource.Id.action_instrument))
			{
				menuItem.SetVisible(flag4);
				menuItem.SetEnabled(flag5);
				menuItem.SetIcon(Elements.Piano(ScreenHelper.DpToPx(20f), new Android.Graphics.Color?(flag5 ? Android.Graphics.Color.White : Android.Graphics.Color.LightGray)));
			}
			bool flag6 = flag & flag2 & flag3;
			using (IMenuItem menuItem2 = menu.FindItem(Resource.Id.action_drumsettings))
			{
				menuItem2.SetVisible(flag6);
			}
			using (IMenuItem menuItem3 = menu.FindItem(Resource.Id.action_copy))
			{
				// Shown only while editing and only if the clipboard has items for the current
				// mode; choosing it clears them.
				menuItem3.SetVisible(this.EditMode && ClipboardProvider.Instance.ClipboardHasItems(this._uiMode));
			}
			using (IMenuItem menuItem4 = menu.FindItem(Resource.Id.action_edit))
			{
				menuItem4.SetVisible(this._viewPager.CurrentItem != 1 && !this.EditMode);
				// In landscape or on a non-phone device the title gets a leading space; otherwise
				// the plain string is used.
				menuItem4.SetTitle(PlatformHelper.IsLandscape || !PlatformHelper.IsPhone ? string.Format(" {0}", base.GetString(Resource.String.action_edit)) : base.GetString(Resource.String.action_edit));
			}
			using (IMenuItem menuItem5 = menu.FindItem(Resource.Id.action_done))
			{
				menuItem5.SetEnabled(!flag6);
				menuItem5.SetVisible(this._viewPager.CurrentItem != 1 && this.EditMode);
				menuItem5.SetTitle(PlatformHelper.IsLandscape || !PlatformHelper.IsPhone ? string.Format(" {0}", base.GetString(Resource.String.action_done)) : base.GetString(Resource.String.action_done));
				menuItem5.SetIcon(Elements.Done(ScreenHelper.DpToPx(20f), new Android.Graphics.Color?(flag6 ? Android.Graphics.Color.LightGray : Android.Graphics.Color.White)));
			}
			using (IMenuItem menuItem6 = menu.FindItem(Resource.Id.action_like))
			{
				// Likes show only for a standalone track with a server Id that the current user
				// did not create, and are hidden while editing.
				if (!this._isInSong && this._track.Id != null && !base.IsCurrentUserOwner((this._track.CreatedBy != null) ? this._track.CreatedBy.Id : null))
				{
					menuItem6.SetVisible(!this.EditMode);
					menuItem6.SetIcon(Elements.Like(ScreenHelper.DpToPx(20f), new Android.Graphics.Color?(this.Liked ? TrackEditorBaseActivity.vmVotesActiveColor.ToAndroidColor() : Android.Graphics.Color.White)));
					menuItem6.SetTitle(string.Format("Likes ({0})", this._track.Votes));
					long votes = this._track.Votes;
					// The title set just above is replaced: wide layouts show " n" alone, phones
					// use the formatted resource with the vote count.
					menuItem6.SetTitle(PlatformHelper.IsLandscape || !PlatformHelper.IsPhone ? string.Format(" {0}", votes) : string.Format(base.GetString(Resource.String.action_like_entire), votes));
				}
				else
				{
					menuItem6.SetVisible(false);
				}
			}
			using (IMenuItem menuItem7 = menu.FindItem(Resource.Id.action_duplicate_track))
			{
				menuItem7.SetVisible(false);
			}
			using (IMenuItem menuItem8 = menu.FindItem(Resource.Id.action_remove_track))
			{
				// A local track gets the local removal title first; otherwise only the track's
				// owner sees the server removal item.
				if (this._track.LocalId != null)
				{
					menuItem8.SetVisible(true);
					menuItem8.SetTitle(Resource.String.action_remove_track_local);
				}
				else if (base.IsCurrentUserOwner((this._track.CreatedBy != null) ? this._track.CreatedBy.Id : null))
				{
					menuItem8.SetVisible(true);
					menuItem8.SetTitle(Resource.String.action_remove_track);
				}
				else
				{
					menuItem8.SetVisible(false);
				}
			}
			using (IMenuItem menuItem9 = menu.FindItem(Resource.Id.action_listen))
			{
				menuItem9.SetVisible(flag5);
				if (flag5)
				{
					menuItem9.SetTitle(PlatformHelper.IsLandscape || !PlatformHelper.IsPhone ? string.Format(" {0}", base.GetString(Resource.String.action_listen)) : base.GetString(Resource.String.action_listen));
				}
				menuItem9.SetEnabled(!flag6);
				menuItem9.SetIcon(Elements.Headphones(ScreenHelper.DpToPx(20f), new Android.Graphics.Color?(flag6 ? Android.Graphics.Color.LightGray : Android.Graphics.Color.White)));
			}
			using (IMenuItem menuItem10 = menu.FindItem(Resource.Id.action_stop))
			{
				// Stop shows only while a song preview is actually playing.
				bool flag7 = this._isInSong && this._songPreviewActive && this.Player.State == PlayerState.Playing;
				menuItem10.SetVisible(flag7);
				if (flag7)
				{
					menuItem10.SetTitle(PlatformHelper.IsLandscape || !PlatformHelper.IsPhone ? string.Format(" {0}", base.GetString(Resource.String.action_stop)) : base.GetString(Resource.String.action_stop));
				}
			}
			return base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The item with this id skips the switch, and every item still reaches the base
			// handler.
			if (item.ItemId != 16908332)
			{
				switch (item.ItemId)
				{
				case Resource.Id.action_listen:
					this.PreviewSong(true);
					break;
				case Resource.Id.action_stop:
					this.PreviewSong(false);
					break;
				case Resource.Id.action_edit:
				case Resource.Id.action_done:
					// Toggling stops a playing or stopping player. Entering edit mode marks the
					// track changed and, in solo mode, moves the view vertically to the
					// container's auto-scroll position while keeping the horizontal offset.
					this.EditMode = !this.EditMode;
					if (this.Player.State == PlayerState.Playing || this.Player.State == PlayerState.Stopping)
					{
						this.StopPlayer();
					}
					this.SupportInvalidateOptionsMenu();
					if (this.EditMode)
					{
						this.WasChanged = true;
						if (this._uiMode == EditorUIMode.Solo)
						{
							this._tabAdapter.TrackEditorFragment.SetContentOffset(new PointF(this._tabAdapter.TrackEditorFragment.GetContentOffset().X, this._tabAdapter.TrackEditorFragment.EditorContainer.AutoScrollPosY));
						}
					}
					// The autosave timer, navigation mode and container edit state all follow the
					// new mode.
					this.SwitchSavingTimer(this.EditMode);
					this.UpdateLayout();
					this._tabAdapter.TrackEditorFragment.EditorContainer.SwitchEditMode();
					break;
				case Resource.Id.action_remove_track:
					this.RemoveTrackWithConfirmation();
					break;
				case Resource.Id.action_copy:
					ClipboardProvider.Instance.ClearClipboard(this._uiMode);
					this.SupportInvalidateOptionsMenu();
					break;
				case Resource.Id.action_like:
					// Disabled right away, before the asynchronous vote request starts.
					item.SetEnabled(false);
					this.VoteTrack();
					break;
				case Resource.Id.action_drumsettings:
				case Resource.Id.action_instrument:
					this._tabAdapter.DrumsEditorFragment.SwitchPianoRoll();
					this.SupportInvalidateOptionsMenu();
					break;
				}
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Does nothing without a parent song. Starting dims the editor and menu to 0.7 alpha,
		/// disables their children and subscribes to player state changes before playing, so that
		/// the end of playback restores them. Play errors are logged, not rethrown.
		/// </summary>
		private async void PreviewSong(bool state)
		{
			if (this.ParentSong != null)
			{
				if (state)
				{
					this._songPreviewActive = true;
					this._editorMenuFrag.Appeared(false);
					this._tabAdapter.TrackEditorFragment.EditorContainer.Appeared(false);
					this._tabAdapter.TrackEditorFragment.View.Alpha = 0.7f;
					this._editorMenuFrag.View.Alpha = 0.7f;
					((ViewGroup)this._tabAdapter.TrackEditorFragment.View).SetChildrenEnabled(false);
					((ViewGroup)this._editorMenuFrag.View).SetChildrenEnabled(false);
					this.Player.StateChanged += new EventHandler<EventArgs>(this.SongPreviewStateChanged);
					try
					{
						await this.Player.PlaySong(this.ParentSong);
					}
					catch (Exception ex)
					{
						Analytics.TrackException("TrackEditorBase", ex, true, null);
					}
					this.SupportInvalidateOptionsMenu();
				}
				else if (this.Player.State == PlayerState.Playing || this.Player.State == PlayerState.Stopping)
				{
					// Stopping only acts while the player is playing or stopping; the state change
					// then ends the preview.
					await this.Player.Stop();
				}
			}
		}

		private void SongPreviewStateChanged(object sender, EventArgs e)
		{
			// Any state other than Playing ends the preview: the handler removes itself and the
			// views get full opacity and input back.
			if (this.Player.State != PlayerState.Playing)
			{
				this._songPreviewActive = false;
				this.Player.StateChanged -= new EventHandler<EventArgs>(this.SongPreviewStateChanged);
				this.SupportInvalidateOptionsMenu();
				this._editorMenuFrag.Appeared(true);
				this._tabAdapter.TrackEditorFragment.EditorContainer.Appeared(true);
				((ViewGroup)this._tabAdapter.TrackEditorFragment.View).SetChildrenEnabled(true);
				((ViewGroup)this._editorMenuFrag.View).SetChildrenEnabled(true);
				this._tabAdapter.TrackEditorFragment.View.Alpha = 1f;
				this._editorMenuFrag.View.Alpha = 1f;
			}
		}

		private void RemoveTrackWithConfirmation()
		{
			// The local id is read before the dialog opens, and it decides the branch once the
			// user confirms.
			int? localId = this._track.LocalId;
			DialogHelper.AreYouSureDialog(this, async delegate(object s, DialogClickEventArgs e)
			{
				await NavigationHelper.WithProgress(async delegate
				{
					// A local track is deleted from local storage and the activity finishes at
					// once; a server track finishes only if the remove call returns non-null. With
					// neither, nothing happens.
					if (localId.HasValue)
					{
						LocalStorage.Instance.DeleteTrack(this._track.Type, localId.Value);
						this.SetResult(Result.Ok);
						this.Finish();
					}
					else if (this._track.Id != null)
					{
						string removed = await this.Resolve<Zendelix.Services.ServiceClient>().RemoveTrack(this._track.Id);
						if (removed != null)
						{
							this.SetResult(Result.Ok);
							this.Finish();
						}
					}
				}, this, true);
			}, null, null, null, null, false, true);
		}

		private async void VoteTrack()
		{
			// Asks the server for the opposite of the current state. Liked flips only on a
			// non-null response, which also moves Votes by one; the menu is redrawn either way.
			Zendelix.Dto.VoteStatusDto voteStatusDto = await base.Resolve<Zendelix.Services.ServiceClient>().VoteTrack(this._track.Id, !this.Liked);
			if (voteStatusDto != null)
			{
				this.Liked = !this.Liked;
			}
			this.SupportInvalidateOptionsMenu();
		}

		public void SetActiveTab(int idx)
		{
			// Animated; OnPageSelected then keeps the tab selection in step.
			this._viewPager.SetCurrentItem(idx, true);
		}

		public override void OnBackPressed()
		{
			// For a standalone track with unsaved changes, going back waits for confirmation, and
			// the confirm callback calls the base back handling directly.
			if (!this._isInSong && this.WasChanged)
			{
				DialogHelper.AreYouSureDialog(this, delegate(object s, DialogClickEventArgs e)
				{
					base.OnBackPressed();
				}, null, new int?(Resource.String.dialog_confirmation_discard_unsaved_changes), null, null, false, true);
				return;
			}
			base.Player.StateChanged -= new EventHandler<EventArgs>(this.SongPreviewStateChanged);
			base.OnBackPressed();
		}

		/// <summary>
		/// The receiver is unregistered before it is disposed, and the pager's adapter and
		/// listeners are detached before the pager itself is disposed; the base cleanup runs last.
		/// </summary>
		protected override void CleanActivity()
		{
			if (this._apiClient != null)
			{
				this._apiClient.Dispose();
				this._apiClient = null;
			}
			if (this._trackSavedReceiver != null)
			{
				this.UnregisterReceiver(this._trackSavedReceiver);
				this._trackSavedReceiver.Dispose();
				this._trackSavedReceiver = null;
			}
			if (this._trackSavedIntentFilter != null)
			{
				this._trackSavedIntentFilter.Dispose();
				this._trackSavedIntentFilter = null;
			}
			if (this._section != null)
			{
				this._section.Changed -= new EventHandler<EventArgs>(this.SectionChanged);
			}
			if (this._editorMenuFrag != null)
			{
				this._editorMenuFrag.Dispose();
				this._editorMenuFrag = null;
			}
			if (this._menuContainer != null)
			{
				this._menuContainer.Dispose();
				this._menuContainer = null;
			}
			if (this._viewPager != null)
			{
				this._viewPager.Adapter = null;
				this._viewPager.ClearOnPageChangeListeners();
				this._viewPager.Dispose();
				this._viewPager = null;
			}
			if (this._tabAdapter != null)
			{
				this._tabAdapter.Dispose();
				this._tabAdapter = null;
			}
			if (this._activityRootContainer != null)
			{
				this._activityRootContainer.Dispose();
				this._activityRootContainer = null;
			}
			base.CleanActivity();
		}

		public void OnTabReselected(ActionBar.Tab tab, FragmentTransaction ft)
		{
		}

		public void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
		{
			// Selecting the info tab (index 1) loads comments, tells the menu fragment it is on
			// the info page, and shows the comments layout only for a track with a server Id. Any
			// other tab hides that layout.
			this._viewPager.SetCurrentItem(tab.Position, true);
			this.SupportInvalidateOptionsMenu();
			if (tab.Position == 1)
			{
				if (this._tabAdapter != null && this._tabAdapter.InfoFragment != null)
				{
					this._tabAdapter.InfoFragment.LoadComments(true);
				}
				if (this._editorMenuFrag != null)
				{
					this._editorMenuFrag.IsInfoTabCase = true;
				}
				this._tabAdapter.InfoFragment.IsCommentLayoutHidden = !this.TrackIsPresent;
				return;
			}
			if (this._editorMenuFrag != null)
			{
				this._editorMenuFrag.IsInfoTabCase = false;
			}
			this._tabAdapter.InfoFragment.IsCommentLayoutHidden = true;
		}

		public void OnTabUnselected(ActionBar.Tab tab, FragmentTransaction ft)
		{
		}

		public void OnPageScrollStateChanged(int state)
		{
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
		}

		public void OnPageSelected(int position)
		{
			// Only in tab navigation mode (2) does the page change update the selected tab; in
			// edit mode no tabs are shown.
			if (base.SupportActionBar.NavigationMode == 2)
			{
				base.SupportActionBar.SetSelectedNavigationItem(position);
				this.SupportInvalidateOptionsMenu();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The flag is set only for a managed dispose, before the base dispose runs.
			if (disposing)
			{
				this._isDisposed = true;
			}
			base.Dispose(disposing);
		}
	}
}
