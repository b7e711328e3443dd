/*
 * Runs the song editor screen. Two action-bar tabs, edit and song info, are tied two ways to a
 * ViewPager whose pages come from SongEditorBaseAdapter, and an EditorMenuFragment sits in a
 * separate menu container below them. Edit mode, the unsaved-change flag, the like state and the
 * signature flag are held here and drive what the options menu shows, so most state changes end
 * with SupportInvalidateOptionsMenu to make OnPrepareOptionsMenu run again. PostOnCreate builds
 * the adapter, the tabs and the menu fragment, and the later lifecycle hooks read these without
 * null checks. Results from child screens and permission prompts come back through
 * OnActivityResult and OnRequestPermissionsResult, and CleanActivity releases the receiver, the
 * views and the adapter.
 */
using System;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.AppIndexing;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Zendelix.Adapters;
using Zendelix.Commands;
using Zendelix.Commands.Songs;
using Zendelix.Commands.SongEditor;
using Zendelix.Enums;
using Zendelix.Fragments;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Helper;
using Zendelix.Services;
using Zendelix.Sequencer;
using Zendelix.UI;
using Zendelix.Views;
using ActionBar = Android.Support.V7.App.ActionBar;
using Color = Android.Graphics.Color;

namespace Zendelix.Activities
{
	/// <summary>
	/// AdjustResize makes the window shrink when the keyboard opens, so
	/// ActivityRootContainer.Height, which UpdateLayout and SwitchFullscreen read, reflects the
	/// space left above the keyboard.
	/// </summary>
	[Activity(Name = "com.zendelix.android.SongEditorActivity", Theme = "@style/MyTheme", WindowSoftInputMode = SoftInput.AdjustResize)]
	public class SongEditorActivity : BaseBarActivity, ActionBar.ITabListener, ViewPager.IOnPageChangeListener,
										IVerifyChanges, IEditable, IZoomableContainer
	{
		/// <summary>
		/// Fetched once in PostOnCreate and stored again in OnSaveInstanceState; most members
		/// dereference it without a null check.
		/// </summary>
		protected Song _song;

		/// <summary>
		/// Used to pick the first navigation mode, and as the edit-mode fallback in OnResume and
		/// OnPrepareOptionsMenu while the editor container has not been created yet.
		/// </summary>
		protected bool _startWithEditMode;
		/// <summary>
		/// When false, the first change in the WasChanged setter switches the middle menu button to
		/// SaveRemix; HandleSongSaved sets it true after a remix is saved.
		/// </summary>
		protected bool _editEnabled;
		/// <summary>
		/// Backing flag; InitVotes and HandleSongSaved write it directly so that Song.Votes is left
		/// alone, while the Liked setter also adjusts the count.
		/// </summary>
		protected bool _liked;
		/// <summary>
		/// Seeded from the verifyBackNavigation extra; OnBackPressed asks for confirmation while it
		/// is true.
		/// </summary>
		protected bool _wasChanged;
		/// <summary>
		/// OnActivityResult applies the tempo and layout refresh for a returning result only while
		/// this is true, then clears it.
		/// </summary>
		protected bool _signatureOpened;

		protected SongEditorBaseAdapter _tabAdapter;
		protected ViewPagerEx _viewPager;
		protected FrameLayout _menuContainer;
		protected EditorMenuFragment _editorMenuFrag;
		protected LinearLayout _activityRootContainer;

		/// <summary>
		/// Connected in OnStart and disconnected in OnStop, but only for deep-link launches.
		/// </summary>
		protected GoogleApiClient _apiClient;

		protected SongSavedBroadcastReceiver _songSavedReceiver;
		protected IntentFilter _songSavedIntentFilter;

		/// <summary>
		/// Fill for the like icon while the song is liked; white is used otherwise.
		/// </summary>
		private static readonly EngineColor vmVotesActiveColor = new EngineColor(92, 194, 118);

		/// <summary>
		/// Prefixes to which _song.Url is appended to build the app and web addresses for the
		/// app-indexing view action.
		/// </summary>
		private static readonly string APP_URI_SONG = string.Format("android-app://{0}/zendelix/song/", "com.zendelix.android");
		private static readonly string WEB_URL_SONG = string.Format("{0}/songs/", "https://www.zendelix.com");
		public const int seRequestCode = 10;

		public bool ShouldVerifyChanges { get; set; }

		/// <summary>
		/// A song without an Id, for example a new one, shows no comment count and keeps the
		/// comment layout hidden.
		/// </summary>
		private bool SongIsPresent
		{
			get { return _song != null && _song.Id != null; }
		}

		/// <summary>
		/// Votes changes only when the value actually flips, so setting the same value twice does
		/// not count twice; with Votes at 5, false to true gives 6 and back to false gives 5 again.
		/// </summary>
		public bool Liked
		{
			get { return _liked; }
			set
			{
				if (_liked != value)
				{
					_liked = value;
					if (_liked)
						Song.Votes++;
					else
						Song.Votes--;
				}
			}
		}

		/// <summary>
		/// Height given to the editor toolbox frame by UpdateLayout: 143 dp on a landscape phone,
		/// 185 dp on a portrait phone, 270 dp otherwise, plus EditorToolbox.LyricsHeight when the
		/// song has lyrics.
		/// </summary>
		public float EditorToolboxHeight
		{
			get
			{
				if (PlatformHelper.IsPhone)
					return ScreenHelper.DpToPx(PlatformHelper.IsLandscape ? 143 : 185) + (_song.HasLyrics ? EditorToolbox.LyricsHeight : 0);
				else return ScreenHelper.DpToPx(270) + (_song.HasLyrics ? EditorToolbox.LyricsHeight : 0);
			}
		}

		public LinearLayout ActivityRootContainer
		{
			get { return _activityRootContainer; }
			set { _activityRootContainer = value; }
		}

		public ViewPagerEx ViewPager
		{
			get { return _viewPager; }
			set { _viewPager = value; }
		}

		public EditorMenuFragment EditorMenu
		{
			get { return _editorMenuFrag; }
		}

		public Song Song
		{
			get { return _song; }
			set { _song = value; }
		}

		public bool StartWithEditMode
		{
			get { return _startWithEditMode; }
		}

		public bool EditEnabled
		{
			get { return _editEnabled; }
			set { _editEnabled = value; }
		}

		/// <summary>
		/// Delegates to the editor container; it reads false before the container exists, and a set
		/// is silently dropped then.
		/// </summary>
		public bool EditMode
		{
			get
			{
				return _tabAdapter.EditorFragment.EditorContainer != null && _tabAdapter.EditorFragment.EditorContainer.IsEditMode;
			}
			set
			{
				if (_tabAdapter.EditorFragment.EditorContainer != null)
					_tabAdapter.EditorFragment.EditorContainer.IsEditMode = value;
			}
		}

		/// <summary>
		/// Only a false-to-true change on a song that cannot be edited switches the middle button
		/// to SaveRemix; the menu is invalidated on every set, even when the value does not change.
		/// </summary>
		public bool WasChanged
		{
			get { return _wasChanged; }
			set
			{
				if (!_wasChanged && value)
				{
					if (_editorMenuFrag != null && !EditEnabled)
						_editorMenuFrag.MBtnMode = MiddleButtonMode.SaveRemix;
				}

				_wasChanged = value;

				SupportInvalidateOptionsMenu();
			}
		}

		public bool IsSignatureOpened
		{
			get { return _signatureOpened; }
			set { _signatureOpened = value; }
		}

		public SongEditorActivity()
		{
		}

		/// <summary>
		/// Constructor the Xamarin runtime uses to wrap an existing Java instance.
		/// </summary>
		public SongEditorActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override void PreOnCreate(Bundle savedInstanceState)
		{
			// Sets the inherited _hasPlayer flag; Player and StopPlayer are used throughout this
			// class.
			_hasPlayer = true;
		}

		protected override void PostOnCreate(Bundle bundle)
		{
			_apiClient = new GoogleApiClient.Builder(this).AddApi
						(Android.Gms.AppIndexing.AppIndex.APP_INDEX_API).Build();
			// Without pro, chord display is forced off and saved, so the guitar and piano
			// fingering views in SwitchFullscreen start hidden.
			if (!IsPro(false))
			{
				Settings.ChordsMode = ChordsMode.Off;
				Settings.Save();
			}

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			SetContentView(Resource.Layout.SongEditor);

			// Everything below dereferences _song, so the "song" object must have been stored for
			// this activity before it starts.
			_song = GetObjectOnce<Song>("song");
			_startWithEditMode = Intent.GetBooleanExtra("startWithEditMode", false);
			_startWithEditMode = false;
			// Tabs mode is needed for the tabs added below to show; standard mode hides them, as
			// UpdateLayout does during editing.
			SupportActionBar.NavigationMode = _startWithEditMode ? Android.Support.V7.App.ActionBar.NavigationModeStandard : Android.Support.V7.App.ActionBar.NavigationModeTabs;
			_editEnabled = Intent.GetBooleanExtra("editEnabled", true);
			_wasChanged = Intent.GetBooleanExtra("verifyBackNavigation", false);

			_activityRootContainer = FindViewById<LinearLayout>(Resource.Id.activityRootContainer);

			// The adapter must exist before it is attached to the pager and before InfoFragment is
			// subscribed to below.
			_tabAdapter = new SongEditorBaseAdapter(SupportFragmentManager, _song);

			_viewPager = FindViewById<ViewPagerEx>(Resource.Id.viewPager);
			_viewPager.Adapter = _tabAdapter;
			// Page changes select the matching tab in OnPageSelected, and tab selection moves the
			// pager in OnTabSelected.
			_viewPager.AddOnPageChangeListener(this);

			_menuContainer = FindViewById<FrameLayout>(Resource.Id.menuContainer);
			
			var editTab = SupportActionBar.NewTab();
			editTab.SetText(GetString(Resource.String.ProjectEditorTabEdit));
			editTab.SetTabListener(this);
			SupportActionBar.AddTab(editTab);

			// The {0} placeholder is appended only when the song has an Id; if the resource read
			// "Info", a song with 3 comments would show "Info (3)".
			var infoTabTitle = GetString(Resource.String.ProjectEditorTabSongInfo) + (SongIsPresent ? " ({0})" : "");
			var infoTab = SupportActionBar.NewTab();
			infoTab.SetText(SongIsPresent ? string.Format(infoTabTitle, _song.Comments) : infoTabTitle);
			infoTab.SetTabListener(this);
			SupportActionBar.AddTab(infoTab);

			// The new title takes its count from InfoFragment.CommentsCount, not from the event
			// argument, and falls back to 0 when the fragment is gone.
			_tabAdapter.InfoFragment.CommentsUpdated += (updatedCount) =>
			{
				infoTab.SetText(SongIsPresent ? string.Format(infoTabTitle,
								   _tabAdapter.InfoFragment != null ? _tabAdapter.InfoFragment.CommentsCount : 0)
								   : infoTabTitle);
				Resolve<Workspace>().RunCommand(new TryShowAppraterCommand(), this, true);
			};

			var title = Intent.GetStringExtra("title");
			// A missing or blank title extra falls back to the fixed "New song".
			title = string.IsNullOrWhiteSpace(title) ? "New song" : title;

			Title = title;

			_editorMenuFrag = new EditorMenuFragment(this._song.Main, EditorUIMode.Song);
			_editorMenuFrag.SetSong(this._song);
			_editorMenuFrag.SectionChanged += SectionChangedHandler;
			// Commit schedules the transaction rather than running it at once, so
			// _editorMenuFrag.View is not guaranteed to exist straight after this call.
			SupportFragmentManager.BeginTransaction().Add(Resource.Id.menuContainer, _editorMenuFrag).Commit();

			_songSavedReceiver = new SongSavedBroadcastReceiver();
			_songSavedIntentFilter = new IntentFilter("com.zendelix.NEW_SONG_SAVED");
			RegisterReceiver(_songSavedReceiver, _songSavedIntentFilter);

			// Not awaited; the like state arrives later and refreshes the menu.
			InitVotes();
		}

		protected override void OnResume()
		{
			// The autosave timer runs only while editing; before the editor container exists, the
			// start flag stands in for its mode.
			if (_tabAdapter.EditorFragment.EditorContainer != null)
			{
				if (EditMode)
					SwitchSavingTimer(true);
			}
			else if (_startWithEditMode)
				SwitchSavingTimer(true);

			if (_editorMenuFrag != null)
				_editorMenuFrag.Appeared(true);

			base.OnResume();
		}

		protected override void OnPause()
		{
			// Stopping the timer here keeps draft autosaves from running while the screen is
			// paused.
			SwitchSavingTimer(false);

			if (_editorMenuFrag != null)
				_editorMenuFrag.Appeared(false);

			base.OnPause();
		}

		protected override void OnStart()
		{
			base.OnStart();

			// Realigns the playing-position bar with the current section when playback continues
			// past a stop and restart.
			if (_tabAdapter.EditorFragment != null && _tabAdapter.EditorFragment.EditorContainer != null &&
				Player.State != PlayerState.Stopped)
				_tabAdapter.EditorFragment.EditorContainer.PlayingPosition.SyncCurrSectionBar();

			if (_tabAdapter.EditorFragment.EditorContainer != null)
				_tabAdapter.EditorFragment.EditorContainer.Appeared(true);

			// OnSaveInstanceState writes this extra, so a recreated activity reopens the info tab
			// if it was showing.
			if (Intent.GetBooleanExtra("isInfoTabFirst", false))
				SetActiveTab(1);

			if (Intent.GetBooleanExtra("autoPlay", false))
				_editorMenuFrag.PlayControl.Play();

			// Start here is paired with End in OnStop, and both build the action from the same
			// title and addresses.
			if (_isDeepLink)
			{
				_apiClient.Connect();

				string title = string.Format("Zendelix: {0}", Title);
				var url = Android.Net.Uri.Parse(APP_URI_SONG + _song.Url);
				var website = Android.Net.Uri.Parse(WEB_URL_SONG + _song.Url);

				var action = Android.Gms.AppIndexing.Action.NewAction("http://schema.org/ViewAction", title, website, url);
				AppIndex.AppIndexApi.Start(_apiClient, action);
			}
		}

		protected override void OnStop()
		{
			if (_tabAdapter != null && _tabAdapter.EditorFragment.EditorContainer != null)
				_tabAdapter.EditorFragment.EditorContainer.Appeared(false);

			if (_isDeepLink)
			{
				string title = string.Format("Zendelix: {0}", Title);
				var url = Android.Net.Uri.Parse(APP_URI_SONG + _song.Url);
				var website = Android.Net.Uri.Parse(WEB_URL_SONG + _song.Url);

				var action = Android.Gms.AppIndexing.Action.NewAction("http://schema.org/ViewAction", title, website, url);
				AppIndex.AppIndexApi.End(_apiClient, action);
				_apiClient.Disconnect();
			}

			base.OnStop();
		}

		protected override void OnOrientationChanged(bool isLandscape)
		{
			base.OnOrientationChanged(isLandscape);

			// Keeps a running playback going through the orientation change.
			if (Player.State == PlayerState.Playing)
				PreventPlayerAutostop();
		}

		public IZoomable GetZoomableContainer()
		{
			return _tabAdapter.EditorFragment.EditorContainer;
		}

		protected override void AutosaveRefreshingFunction(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Timer callback that stores the whole song as the draft under "draft_song";
			// CleanAutosaveDraft clears the same key.
			Resolve<ISettingsManager>().SetObject("draft_song", _song);
		}

		protected override void CleanAutosaveDraft()
		{
			Resolve<ISettingsManager>().SetObject("draft_song", null);
		}

		/// <summary>
		/// Fire-and-forget; the _isDestroyed check after the await keeps a finished request from
		/// touching a destroyed activity. A null result counts as not liked.
		/// </summary>
		private async void InitVotes()
		{
			if (!string.IsNullOrEmpty(_song.Id))
			{
				var result = await Resolve<ServiceClient>().ViewSong(_song.Id);
				if (!_isDestroyed)
				{
					if (result != null)
					{
						_liked = result.IsVoted;
					}
					else
						_liked = false;

					SupportInvalidateOptionsMenu();
				}
			}
		}

		/// <summary>
		/// Rewrites the intent extras with the current edit mode and tab so the recreated activity
		/// reads them again, and stores the song again under "song" for GetObjectOnce.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			Bundle bundle = Intent.Extras;

			bundle.Remove("startWithEditMode");
			bundle.PutBoolean("startWithEditMode", EditMode);

			bundle.Remove("isInfoTabFirst");
			bundle.PutBoolean("isInfoTabFirst", _viewPager.CurrentItem == 1);

			Intent.ReplaceExtras(bundle);

			SetOrReplaceObject("song", _song, true);
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			switch (requestCode)
			{
				// Refreshes the editor whatever the result code is.
				case 11:
					if (_tabAdapter.EditorFragment.EditorContainer != null)
						_tabAdapter.EditorFragment.EditorContainer.Refresh();
					break;
				case 15:
					// Reads the save details from the result and passes them to HandleSongSaved.
					if (resultCode == Result.Ok)
						HandleSongSaved(data.GetBooleanExtra("isSongNew", false),
										data.GetBooleanExtra("isSongRemix", false),
										data.GetIntExtra("localId", 0));
					break;
				case 31:
					if (resultCode == Result.Ok)
					{
						// Any OK result here marks the song changed, even when the signature flag
						// is not set.
						WasChanged = true;

						if (_signatureOpened)
						{
							_editorMenuFrag.TempoSliderValue = _song.Main.Tempo.Value;
							UpdateLayout();
							// A relative change recalculates the scale chords for the whole song
							// and refreshes the editor and toolbox; otherwise a layout update and
							// a redraw are enough.
							if (data.GetBooleanExtra("relativeChanged", false))
							{
								Resolve<SongService>().CalculateScaleChordsForSong(_song, true);
								_tabAdapter.EditorFragment.EditorContainer.Refresh();
								_tabAdapter.EditorFragment.EditorContainer.Toolbox?.LayoutChildren();
							}
							else
							{
								_tabAdapter.EditorFragment.EditorContainer.UpdateLayout(true, true, true);
								_tabAdapter.EditorFragment.EditorContainer.PlatformEditorEngine.RedrawEditor();
							}

							_signatureOpened = false;
						}
					}
					break;
				case 19:
					if (resultCode == Result.Ok && data != null)
					{
						// The -1 default means a missing extra leaves the fingering unchanged.
						int tabIdx = data.GetIntExtra("chord_fingering_idx", -1);
						if (tabIdx >= 0)
						{
							_tabAdapter.EditorFragment.GuitarFingering.UpdateTab(tabIdx);
						}
					}
					break;
			}
		}

		public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// On request code 3 a grant starts ExportSongCommand with its flag set to true; a
			// denial or an empty result array only shows a message.
			if (requestCode == 3)
			{
				if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
				{
					Snackbar.Make(_menuContainer, Resource.String.SongExportWillStart, Snackbar.LengthShort).Show();
					await Workspace.RunCommand(new ExportSongCommand(_song, true), this, true);
				}
				else
				{
					Snackbar.Make(_menuContainer, Resource.String.SongExportWritePermissionNeeded, Snackbar.LengthShort).Show();
				}
			}
		}

		/// <summary>
		/// Clears the unsaved flag and reloads the info tab. A remix save makes the song editable
		/// and resets the like. The result is OK when the song is new, a remix or has a positive
		/// localId; for example isNew false, isRemix false and localId 0 sets no result. The share
		/// dialog appears only with a network connection.
		/// </summary>
		public void HandleSongSaved(bool isNew, bool isRemix, int localId = 0)
		{
			WasChanged = false;
			Title = _song.Name;
			_tabAdapter.InfoFragment.Reload(_song);

			if (isRemix)
			{
				EditEnabled = true;
				_editorMenuFrag.MBtnMode = MiddleButtonMode.Save;
				_editorMenuFrag.SetSong(_song);
				_editorMenuFrag.SetSongForOptions(_song);
				_liked = false;
			}

			SupportInvalidateOptionsMenu();
			Resolve<Workspace>().RunCommand(new TryShowAppraterCommand(), this, true);

			if (isNew | isRemix || localId > 0)
				SetResult(Result.Ok);

			if (Resolve<INetworkService>().IsNetworkConnected)
			{
				DialogHelper.GetShareDialog(this, ShareDialogApplied).Show();
				Analytics.TrackEvent(this, "Song Saved Message Shown");
			}
		}

		private void ShareDialogApplied(object sender, EventArgs e)
		{
			// Runs when the user accepts the share dialog shown by HandleSongSaved.
			Resolve<Workspace>().RunCommand(new ShareItemCommand(Song), this, true);

			Analytics.TrackEvent(this, "Share Song");
		}

		private void SectionChangedHandler()
		{
			// Raised by the menu fragment when the section changes.
			_tabAdapter.EditorFragment.EditorContainer.Refresh();
		}

		/// <summary>
		/// Sizes the editor scroller and places the toolbox directly below it. With a root of 1000
		/// px, an action bar of 100 and a menu of 200, edit mode gives 1000 + 50 = 1050, and view
		/// mode gives 1000 - 300 = 700.
		/// </summary>
		public void UpdateLayout()
		{
			bool isEditMode = _tabAdapter.EditorFragment.EditorContainer.IsEditMode;

			_viewPager.CanSwipe = !isEditMode;
			SupportActionBar.NavigationMode = isEditMode ? Android.Support.V7.App.ActionBar.NavigationModeStandard : Android.Support.V7.App.ActionBar.NavigationModeTabs;
			_menuContainer.Visibility = isEditMode ? ViewStates.Gone : ViewStates.Visible;

			int scrollerHeight = ActivityRootContainer.Height + (isEditMode ? SupportActionBar.Height / 2 : -(_editorMenuFrag.View.Height + SupportActionBar.Height));

			_tabAdapter.EditorFragment.ContainerScroller.Frame = new RectangleF(0, 0, PlatformHelper.ScreenWidth, scrollerHeight);

			if (_tabAdapter.EditorFragment.EditorContainer.Toolbox != null)
				_tabAdapter.EditorFragment.EditorContainer.Toolbox.Frame = new RectangleF(0, scrollerHeight, PlatformHelper.ScreenWidth, EditorToolboxHeight);
		}

		internal void SwitchFullscreen(CEditorContainer.EditorTappedEventArgs e)
		{
			// Does nothing when the requested full-screen state matches the current one.
			if (_tabAdapter.EditorFragment.EditorContainer != null &&
				_tabAdapter.EditorFragment.EditorContainer.FullScreenEnabled != e.IsFullScreen)
			{
				_tabAdapter.EditorFragment.EditorContainer.FullScreenEnabled = e.IsFullScreen;
				_menuContainer.Visibility = e.IsFullScreen ? ViewStates.Gone : ViewStates.Visible;
				_viewPager.CanSwipe = !e.IsFullScreen;

				if (e.IsFullScreen)
				{
					SupportActionBar.Hide();
					_tabAdapter.EditorFragment.GuitarFingering.Visibility = Settings.ChordsMode == ChordsMode.Guitar ? ViewStates.Visible : ViewStates.Gone;
					_tabAdapter.EditorFragment.PianoFingering.Visibility = Settings.ChordsMode == ChordsMode.Piano ? ViewStates.Visible : ViewStates.Gone;
				}
				else
				{
					SupportActionBar.Show();
					_tabAdapter.EditorFragment.GuitarFingering.Visibility = ViewStates.Gone;
					_tabAdapter.EditorFragment.PianoFingering.Visibility = ViewStates.Gone;
				}

				// In full screen the fingering view's height is taken from the scroller, and 0 is
				// used when chords are off. With a root of 1000 and a bar of 100, full screen with
				// guitar gives 1100 - ChordsFingeringHeight.
				var fingeringHeight = !e.IsFullScreen ? 0 : Settings.ChordsMode == ChordsMode.Guitar ? SongEditorFragment.ChordsFingeringHeight :
									  Settings.ChordsMode == ChordsMode.Piano ? SongEditorFragment.PianoChordsHeight : 0;

				var scrollerHeight = ActivityRootContainer.Height + (e.IsFullScreen ? SupportActionBar.Height : -(_editorMenuFrag.View.Height + SupportActionBar.Height)) - fingeringHeight;

				_tabAdapter.EditorFragment.ContainerScroller.Frame = new RectangleF(0, 0, PlatformHelper.ScreenWidth, scrollerHeight);
			}
		}

		/// <summary>
		/// Expects EditMode to have been flipped already, as HandleOptionsItemSelected does. The
		/// timer follows the new mode; entering edit mode marks the song changed and builds the
		/// toolbox, while leaving it hides the toolbox and keyboard and turns off multi-select.
		/// UpdateLayout runs before the container switches.
		/// </summary>
		public void SwitchEditMode(bool selectFirstEvent = false)
		{
			SwitchSavingTimer(EditMode);

			if (_tabAdapter.EditorFragment.EditorContainer.PlatformEditorEngine.TrackView != null)
				_tabAdapter.EditorFragment.EditorContainer.PlatformEditorEngine.TrackView.ShowsSelection = false;

			SupportInvalidateOptionsMenu();

			if (_tabAdapter.EditorFragment.EditorContainer.IsEditMode)
			{
				WasChanged = true;
				_tabAdapter.EditorFragment.InitToolbox();
			}
			else
			{
				if (_tabAdapter.EditorFragment.EditorContainer.Toolbox != null)
				{
					_tabAdapter.EditorFragment.EditorContainer.Toolbox.Shown = false;
					_tabAdapter.EditorFragment.EditorContainer.Toolbox.LyricsInput.DismissKeyboard();
				}

				_tabAdapter.EditorFragment.EditorContainer.PlatformEditorEngine.TrackView.MultiSelect = false;
			}

			UpdateLayout();

			_tabAdapter.EditorFragment.EditorContainer.SwitchEditMode(selectFirstEvent);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.EditorMenu, menu);

			// The using blocks dispose the managed wrappers of the menu items once the icons are
			// set.
			using (var editItem = menu.FindItem(Resource.Id.action_mode_edit))
				editItem.SetIcon(Elements.Edit(ScreenHelper.DpToPx(20)));
			using (var doneItem = menu.FindItem(Resource.Id.action_mode_save))
				doneItem.SetIcon(Elements.Done(ScreenHelper.DpToPx(20)));
			using (var likeItem = menu.FindItem(Resource.Id.action_song_remix))
				likeItem.SetIcon(Elements.Remix(ScreenHelper.DpToPx(20), Color.White));

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// Falls back to the start flag while the editor container does not exist yet.
			var switchMode = _tabAdapter.EditorFragment.EditorContainer != null ?
							  _tabAdapter.EditorFragment.EditorContainer.IsEditMode : _startWithEditMode;

			using (var editItem = menu.FindItem(Resource.Id.action_mode_edit))
				editItem.SetVisible(_viewPager.CurrentItem != 1 && !switchMode);
			using (var doneItem = menu.FindItem(Resource.Id.action_mode_save))
				doneItem.SetVisible(_viewPager.CurrentItem == 1 ? false : switchMode);
			using (var likeItem = menu.FindItem(Resource.Id.action_song_like))
			{
				// Like shows only outside edit mode, for a song with an Id, when the menu is not
				// in SaveRemix mode and the current user is not the creator.
				var show = !switchMode && _song.Id != null && _editorMenuFrag.MBtnMode != MiddleButtonMode.SaveRemix &&
							!IsCurrentUserOwner(_song.CreatedBy != null ? _song.CreatedBy.Id : null);

				likeItem.SetVisible(show);
				likeItem.SetIcon(Elements.Like(ScreenHelper.DpToPx(20), Liked ? vmVotesActiveColor.ToAndroidColor() : Color.White));
				var votes = Song.Votes;
				// Landscape or non-phone layouts show just " 12" for 12 votes; a portrait phone
				// uses the formatted resource string.
				likeItem.SetTitle(PlatformHelper.IsLandscape || !PlatformHelper.IsPhone ? string.Format(" {0}", votes)
					: string.Format(GetString(Resource.String.SongVotesMenuItemTitle), votes));
			}
			using (var remixItem = menu.FindItem(Resource.Id.action_song_remix))
			{
				remixItem.SetVisible(!switchMode && _song.Id != null);
				// A remix shows the remix count of its root song rather than its own.
				var remixes = Song.InspiredByRootSong != null ? Song.InspiredByRootSong.Remixes : Song.Remixes;
				remixItem.SetTitle(PlatformHelper.IsLandscape || !PlatformHelper.IsPhone ? string.Format(" {0}", remixes)
					: string.Format(GetString(Resource.String.SongRemixesMenuItemTitle), remixes));
			}

			// Each chord mode has an on and an off item, and outside edit mode exactly one of each
			// pair shows.
			using (var guitarItem = menu.FindItem(Resource.Id.action_song_edit_guitar))
				guitarItem.SetVisible(!switchMode && Settings.ChordsMode != ChordsMode.Guitar);

			using (var guitarOffItem = menu.FindItem(Resource.Id.action_song_edit_guitar_off))
				guitarOffItem.SetVisible(!switchMode && Settings.ChordsMode == ChordsMode.Guitar);

			using (var pianoItem = menu.FindItem(Resource.Id.action_song_edit_piano))
				pianoItem.SetVisible(!switchMode && Settings.ChordsMode != ChordsMode.Piano);

			using (var pianoOffItem = menu.FindItem(Resource.Id.action_song_edit_piano_off))
				pianoOffItem.SetVisible(!switchMode && Settings.ChordsMode == ChordsMode.Piano);

			using (var languageItem = menu.FindItem(Resource.Id.action_song_edit_language))
			{
				languageItem.SetVisible(false);
			}

			using (var exportItem = menu.FindItem(Resource.Id.action_export_song))
				exportItem.SetVisible(!switchMode);

			using (var shareItem = menu.FindItem(Resource.Id.action_song_share))
				shareItem.SetVisible(!_song.IsNew);

			using (var removeItem = menu.FindItem(Resource.Id.action_song_remove))
			{
				// A song with a LocalId always gets the item with the edit-item title; otherwise
				// the remove title shows only to the creator.
				if (_song.LocalId.HasValue)
				{
					removeItem.SetVisible(true);
					removeItem.SetTitle(Resource.String.LibraryTooltipEditItem);
				}
				else
				{
					if (IsCurrentUserOwner(_song.CreatedBy != null ? _song.CreatedBy.Id : null))
					{
						removeItem.SetVisible(true);
						removeItem.SetTitle(Resource.String.LibraryTooltipRemoveItem);
					}
					else
						removeItem.SetVisible(false);
				}
			}

			return base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The item is disposed when this method returns, so HandleOptionsItemSelected may use
			// it only before its first await.
			using (item)
			{
				if (item.ItemId != Android.Resource.Id.Home)
					HandleOptionsItemSelected(item);
				else
				{
					// Home hides the editor container before the base class handles the
					// navigation.
					_tabAdapter.EditorFragment.EditorContainer.Appeared(false);
				}

				return base.OnOptionsItemSelected(item);
			}
		}

		private async void HandleOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_song_remix:
					await Workspace.RunCommand(new OpenRemixesCommand(Song.Id), this, true);
					break;
				case Resource.Id.action_song_like:
					// Disables the like item before the vote request starts.
					item.SetEnabled(false);
					VoteSong();
					break;
				case Resource.Id.action_mode_save:
				case Resource.Id.action_mode_edit:
					// Playback stops before the edit mode flips; the analytics event reads the new
					// mode.
					if (Player.State == PlayerState.Playing || Player.State == PlayerState.Paused)
						StopPlayer();

					EditMode = !EditMode;

					Analytics.TrackEvent(this, "Song " + (EditMode ? "Edit Start" : "Edit End"));

					SwitchEditMode();
					break;
				case Resource.Id.action_song_edit_guitar:
				case Resource.Id.action_song_edit_guitar_off:
					await Workspace.RunCommand(new SwitchGuitarChordsCommand(), this, true);
					break;
				case Resource.Id.action_song_edit_piano:
				case Resource.Id.action_song_edit_piano_off:
					await Workspace.RunCommand(new SwitchPianoChordsCommand(), this, true);
					break;
				case Resource.Id.action_export_song:
					await Workspace.RunCommand(new ExportSongCommand(_song, false), this, true);
					break;
				case Resource.Id.action_song_share:
					if (!_song.IsNew)
						await Workspace.RunCommand(new ShareItemCommand(Song), this, true);
					break;
				case Resource.Id.action_song_remove:
					RemoveSongWithConfirmation();
					break;
			}
		}

		private void RemoveSongWithConfirmation()
		{
			// LocalId is read before the dialog opens. A local song is deleted from storage, and a
			// server song is removed through the service; only success sets OK and finishes, so a
			// null service result leaves the screen open.
			var localId = _song.LocalId;

			DialogHelper.AreYouSureDialog(this, async (s, e) =>
			{
				await NavigationHelper.WithProgress(async () =>
				{
					if (localId != null)
					{
						LocalStorage.Instance.DeleteSong(localId.Value);
						SetResult(Result.Ok);
						Finish();
					}
					else if (_song.Id != null)
					{
						var result = await Resolve<ServiceClient>().RemoveSong(_song.Id);
						if (result != null)
						{
							SetResult(Result.Ok);
							Finish();
						}
					}
				}, this);
			});
		}

		private async void VoteSong()
		{
			// Sends the opposite of the current like state; Liked flips, and with it Votes, only
			// when the response is not null, while the menu refreshes either way.
			var vote = await Resolve<ServiceClient>().VoteSong(Song.Id, !Liked);
			if (vote != null)
			{
				Liked = !Liked;
			}
			SupportInvalidateOptionsMenu();
		}

		public void SetActiveTab(int idx)
		{
			// Moves the pager with animation; OnPageSelected then selects the matching tab.
			_viewPager.SetCurrentItem(idx, true);
		}

		public override void OnBackPressed()
		{
			// The navigation entry "song_" plus the activity guid is removed before leaving, and
			// with unsaved changes only after the user confirms.
			if (WasChanged)
			{
				DialogHelper.AreYouSureDialog(this, (s, e) =>
				{
					NavigationRepository.RemoveObject(string.Format("song_{0}", _activityGuid));
					base.OnBackPressed();
				}, null, Resource.String.LibraryAreYouSureMessageExit);
			}
			else
			{
				NavigationRepository.RemoveObject(string.Format("song_{0}", _activityGuid));
				base.OnBackPressed();
			}
		}

		protected override void CleanActivity()
		{
			if (_apiClient != null)
			{
				_apiClient.Dispose();
				_apiClient = null;
			}

			if (_songSavedReceiver != null)
			{
				// The receiver is unregistered before it is disposed, since it was registered in
				// PostOnCreate.
				this.UnregisterReceiver(_songSavedReceiver);
				_songSavedReceiver.Dispose();
				_songSavedReceiver = null;
			}

			if (_songSavedIntentFilter != null)
			{
				_songSavedIntentFilter.Dispose();
				_songSavedIntentFilter = null;
			}

			if (_editorMenuFrag != null)
			{
				_editorMenuFrag.Dispose();
				_editorMenuFrag = null;
			}

			if (_menuContainer != null)
			{
				_menuContainer.Dispose();
				_menuContainer = null;
			}

			if (_viewPager != null)
			{
				// The adapter and listeners are detached before the pager is disposed, and the
				// adapter itself is disposed afterwards.
				_viewPager.Adapter = null;
				_viewPager.ClearOnPageChangeListeners();
				_viewPager.Dispose();
				_viewPager = null;
			}

			if (_tabAdapter != null)
			{
				_tabAdapter.Dispose();
				_tabAdapter = null;
			}

			if (_activityRootContainer != null)
			{
				_activityRootContainer.Dispose();
				_activityRootContainer = null;
			}

			base.CleanActivity();
		}

		#region ActionBar.ITabListener interface

		public void OnTabReselected(ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft) { }

		/// <summary>
		/// Position 1 is the info tab: it loads comments, flags the menu fragment, and shows the
		/// comment layout only for a song with an Id. Any other tab hides the comment layout.
		/// </summary>
		public void OnTabSelected(ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
		{
			_viewPager.SetCurrentItem(tab.Position, true);
			SupportInvalidateOptionsMenu();

			if (tab.Position == 1)
			{
				if (_tabAdapter != null && _tabAdapter.InfoFragment != null)
					_tabAdapter.InfoFragment.LoadComments(true);

				if (_editorMenuFrag != null)
					_editorMenuFrag.IsInfoTabCase = true;

				_tabAdapter.InfoFragment.IsCommentLayoutHidden = !SongIsPresent;
			}
			else
			{
				if (_editorMenuFrag != null)
					_editorMenuFrag.IsInfoTabCase = false;

				_tabAdapter.InfoFragment.IsCommentLayoutHidden = true;
			}
		}

		public void OnTabUnselected(ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft) { }

		#endregion

		#region ViewPager.IOnPageChangeListener interface

		public void OnPageScrollStateChanged(int state) { }

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

		public void OnPageSelected(int position)
		{
			// Tab selection is synced only in tabs mode; in standard mode, used during editing, no
			// tabs are shown.
			if (SupportActionBar.NavigationMode == Android.Support.V7.App.ActionBar.NavigationModeTabs)
			{
				SupportActionBar.SetSelectedNavigationItem(position);
				SupportInvalidateOptionsMenu();
			}
		}

		#endregion
	}
}
