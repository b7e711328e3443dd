/*
 * Builds the option bar shown under the song and track editors: a left button, a center action
 * button, an "inspired by" button and a right button, whose kinds depend on the parent
 * EditorMenuFragment's EditorType. OnCreateView loads colors, inflates the layout, creates or
 * finds each button and wires its handler. The handlers pass songs, tracks and flags to other
 * activities through NavigationRepository under a fresh GUID, sent as the "activityGuid" extra,
 * and start those activities, some for a result. The center button acts according to MBtnMode,
 * whose setter also restyles it. OnCreateView reads the parent menu's EditorType, while UpdateSong
 * and the click handlers read this fragment's own EditorType property.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Dialogs;
using Zendelix.Dto;
using Zendelix.Enums;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Activities;
using Zendelix.Commands;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Views;

namespace Zendelix.Fragments
{
	public class EditorMenuOptions : BaseFragment
    {
        bool _isEditEnabled;
        /// <summary>
        /// These three colors are read in OnCreateView and passed into the LeftOptionButton and
        /// RightOptionButton constructors, so they must be loaded before those buttons are built.
        /// </summary>
        Color _color_disabled;
        Color _color_enabled;
        Color _color_selected;
        Song _song;
        ControlButton _leftBtn;
        Button _leftTextButton;
        Button _rightTextButton;
        Button _centerBtn;
        CustomViewButton _inspiredByBtn;
        ControlButton _rightBtn;
        MiddleButtonMode _mBtnMode;

        /// <summary>
        /// The setter calls UpdateSong, which uses _inspiredByBtn and the fragment's View. It
        /// therefore only works after OnCreateView has run.
        /// </summary>
        public Song CurrentSong
        {
            get { return _song; }
            set
            {
                _song = value;
                UpdateSong();
            }
        }
        /// <summary>
        /// The track used by the instrument picker, the save-track dialog and the sections editor.
        /// </summary>
        public Track CurrentTrack { get; set; }
        public EditorUIMode EditorType { get; set; }
        public Action SectionChanged { get; set; }

        public ControlButton LeftButton { get { return _leftBtn; } }
        public Button CenterButton { get { return _centerBtn; } }
        public ControlButton RightButton { get { return _rightBtn; } }
        /// <summary>
        /// Set in OnCreateView to 0.75 of button_height. The option buttons then use 0.75 of that
        /// again, so a 48 px height gives 36 here and 27 for each icon button.
        /// </summary>
        public float ButtonSize { get; set; }

        /// <summary>
        /// Null when the host is not a SongEditorActivity, so only the user-song code paths use it.
        /// </summary>
        SongEditorActivity SongActivity
        {
            get { return Activity as SongEditorActivity; }
        }

        TrackEditorBaseActivity TrackActivity
        {
            get { return Activity as TrackEditorBaseActivity; }
        }

        EditorMenuFragment ParentMenu
        {
            get { return ParentFragment as EditorMenuFragment; }
        }

        /// <summary>
        /// Wraps the mixer button in the inflated view with the Mixer icon and the container's
        /// three colors. It needs ButtonSize and the colors to be set first.
        /// </summary>
        class LeftOptionButton : ControlButton
        {
            public LeftOptionButton(EditorMenuOptions container, View parent) :
                base(container._color_enabled, container._color_disabled, container._color_selected, container.ButtonSize * 0.75f, parent, Resource.Id.mixerButton, Elements.Mixer)
            { }
        }

        /// <summary>
        /// Same construction as LeftOptionButton, but on the section button view with the Section
        /// icon.
        /// </summary>
        class RightOptionButton : ControlButton
        {
            public RightOptionButton(EditorMenuOptions container, View parent) :
                base(container._color_enabled, container._color_disabled, container._color_selected, container.ButtonSize * 0.75f, parent, Resource.Id.sectionButton, Elements.Section)
            { }
        }

        /// <summary>
        /// The setter restyles _centerBtn for the new mode and only then stores it.
        /// OnCenterButtonClicked reads the stored value to choose its action. Save and SaveRemix
        /// share the upload icon and colors and differ only in their label. Clear shows no icon. A
        /// value outside the four cases leaves the button's look unchanged but is still stored.
        /// _centerBtn must already exist.
        /// </summary>
        public MiddleButtonMode MBtnMode
        {
            get { return _mBtnMode; }
            set
            {
                // The border dimension is passed as the stroke width when drawing the icons.
                var btnStroke = Resources.GetDimension(Resource.Dimension.avatar_border);
                // Background and stroke colors are set on the renderer inside this using block,
                // which disposes it when the switch ends.
                using (var obr = new BackgroundRenderer<Button>(_centerBtn))
                {
                    switch (value)
                    {
                        case MiddleButtonMode.Save:
                            _centerBtn.Text = GetString(Resource.String.save).ToUpper();
                            _centerBtn.SetTextColor(Color.Black);
                            _centerBtn.SetCompoundDrawablesWithIntrinsicBounds(Elements.Upload(btnStroke, Color.Black), null, null, null);
                            obr.BackgroundColor = Resources.GetColor(Resource.Color.panne);
                            obr.BoundsStrokeColor = Resources.GetColor(Resource.Color.gabrieleBrown);
                            break;
                        case MiddleButtonMode.Remix:
                            _centerBtn.Text = GetString(Resource.String.edit).ToUpper();
                            _centerBtn.SetTextColor(Color.White);
                            _centerBtn.SetCompoundDrawablesWithIntrinsicBounds(Elements.Remix(btnStroke, Color.White), null, null, null);
                            obr.BackgroundColor = Resources.GetColor(Resource.Color.gabrieleGreen);
                            obr.BoundsStrokeColor = Resources.GetColor(Resource.Color.crystalGreen);
                            break;
                        case MiddleButtonMode.SaveRemix:
                            _centerBtn.Text = GetString(Resource.String.SaveAndRemix).ToUpper();
                            _centerBtn.SetTextColor(Color.Black);
                            _centerBtn.SetCompoundDrawablesWithIntrinsicBounds(Elements.Upload(btnStroke, Color.Black), null, null, null);
                            obr.BackgroundColor = Resources.GetColor(Resource.Color.panne);
                            obr.BoundsStrokeColor = Resources.GetColor(Resource.Color.gabrieleBrown);
                            break;
                        case MiddleButtonMode.Clear:
                            _centerBtn.Text = GetString(Resource.String.edit_clear).ToUpper();
                            _centerBtn.SetTextColor(Color.Black);
                            _centerBtn.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                            obr.BackgroundColor = Resources.GetColor(Resource.Color.panne);
                            obr.BoundsStrokeColor = Resources.GetColor(Resource.Color.gabrieleBrown);
                            break;
                    }
                }
                _mBtnMode = value;
            }
        }

        #region constructors

        /// <summary>
        /// A parameterless constructor lets the Android framework create the fragment again on its
        /// own.
        /// </summary>
        public EditorMenuOptions()
            : base()
        {
        }

        /// <summary>
        /// This is the Xamarin constructor used when a managed wrapper is made for an existing Java
        /// object.
        /// </summary>
        public EditorMenuOptions(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                Bundle savedInstanceState)
        {
            _color_disabled = Resources.GetColor(Resource.Color.gabrieleGreen10);
            _color_enabled = Resources.GetColor(Resource.Color.gabrieleGreenSelected);
            _color_selected = Resources.GetColor(Resource.Color.gabrieleGreenMenuSelected);

            // ButtonSize must be set before any option button is constructed below.
            ButtonSize = Resources.GetDimension(Resource.Dimension.button_height) * 0.75f;

            var v = inflater.Inflate(Resource.Layout.EditorOptionsMenu, null);

            // This read stores the intent's "editEnabled" flag, defaulting to false when it is
            // absent.
            _isEditEnabled = Activity.Intent.GetBooleanExtra("editEnabled", false);

            // UserSong gets the icon mixer button. Solo and Style get a text button that shows the
            // track's instrument name. Any other type gets no left button, so both left fields
            // stay null.
            if (ParentMenu.EditorType == EditorUIMode.UserSong)
            {
                _leftBtn = new LeftOptionButton(this, v);
                _leftBtn.Visible = true;
                _leftBtn.Action += OnLeftButtonClicked;
            }
            else if (ParentMenu.EditorType == EditorUIMode.Solo || ParentMenu.EditorType == EditorUIMode.Style)
            {
                _leftTextButton = v.FindViewById<Button>(Resource.Id.muteInstrumentButton);
                _leftTextButton.Visibility = ViewStates.Visible;
                _leftTextButton.Click += LeftTextButtonClick;
                // The track's Instrument value is used directly as the index into the service's
                // instrument name list.
                _leftTextButton.Text = Resolve<InstrumentsService>().Instruments[(int)TrackActivity.Track.Instrument];
            }

            _centerBtn = v.FindViewById<Button>(Resource.Id.centerButton);            
            _centerBtn.Click += OnCenterButtonClicked;

            //determine save or save and remix buttons
            if (ParentMenu.EditorType == EditorUIMode.UserSong)
            {
                // In a user song, enabled editing gives Save. Otherwise unsaved changes give
                // SaveRemix, and an unchanged song gives Remix. The host must implement IEditable
                // and IVerifyChanges.
                MBtnMode = ((Activity as IEditable).EditEnabled) ? MiddleButtonMode.Save :
                    ((Activity as IVerifyChanges).WasChanged) ? MiddleButtonMode.SaveRemix : MiddleButtonMode.Remix;
            }
            else
            {                
                // Solo always keeps its Clear button. Other editors show Save, but hide it when
                // the host's ISavable reports that it cannot save.
                MBtnMode = ParentMenu.EditorType == EditorUIMode.Solo ? MiddleButtonMode.Clear : MiddleButtonMode.Save;
                if (!(Activity as ISavable).CanSave)
                {
                    if (ParentMenu.EditorType != EditorUIMode.Solo)
                        _centerBtn.Visibility = ViewStates.Gone;
                }
            }

            // The button is always styled here. Whether it is visible is decided later by
            // UpdateSong.
            _inspiredByBtn = v.FindViewById<CustomViewButton>(Resource.Id.inspiredby);
            using (var obr = new BackgroundRenderer<CustomViewButton>(_inspiredByBtn))
            {
                obr.BackgroundColor = Resources.GetColor(Resource.Color.panne);
                obr.BoundsStrokeColor = Resources.GetColor(Resource.Color.gabrieleBrown);
            }
            _inspiredByBtn.Click += InspiredByClick;


            // UserSong uses the icon sections button. Every other type uses a text button whose
            // label is set through SetSectionString.
            if(ParentMenu.EditorType == EditorUIMode.UserSong)
            {
                //sections button                
                _rightBtn = new RightOptionButton(this, v);                
                _rightBtn.Visible = true;
                _rightBtn.Action += OnRightButtonClicked;
            }
            else
            {
                _rightTextButton = v.FindViewById<Button>(Resource.Id.sectionsButton);
                _rightTextButton.Visibility = ViewStates.Visible;
                _rightTextButton.Click += RightTextButtonClick;
            }

            return v;
        }

        /// <summary>
        /// Shows the inspired-by button only for a user song whose InspiredByUser is set, filling
        /// in the username and avatar. Any other case, including a null song, hides it with Gone.
        /// </summary>
        void UpdateSong()
        {
            if(EditorType == EditorUIMode.UserSong && CurrentSong != null && CurrentSong.InspiredByUser != null)
            {
                var txtUser = _inspiredByBtn.FindViewById<TextView>(Resource.Id.sidemenu_username);
                txtUser.Text = CurrentSong.InspiredByUser.Username;
                var avatar = _inspiredByBtn.FindViewById<AvatarView>(Resource.Id.sidemenu_avatarView);
                // Reads resources through base.View, so the fragment's view must already exist.
                avatar.EmptyAvatarSize = base.View.Resources.GetDimension(Resource.Dimension.ava_size_bar_button);
                avatar.ManualCornerRadius = 3;
                avatar.AvatarUrl = CurrentSong.InspiredByUser.Picture;
                _inspiredByBtn.Visibility = ViewStates.Visible;
            }
            else
                _inspiredByBtn.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only acts in UserSong mode. The song is marked changed before the mixer opens and is
        /// stored under "song_mixer". StylesMixerDialogActivity receives the GUID so it can fetch
        /// that song.
        /// </summary>
        void OnLeftButtonClicked()
        {
            if (EditorType == EditorUIMode.UserSong)
            {
                SongActivity.PreventPlayerAutostop();
                SongActivity.WasChanged = true;
                var h = Guid.NewGuid().ToString();  
                NavigationRepository.SetOrReplaceObject("song_mixer", CurrentSong, h, true);
                using (var intent = new Intent(Activity, typeof(StylesMixerDialogActivity)))
                {
                    intent.PutExtra("activityGuid", h);
                    Activity.StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Opens the instrument picker for Style or Solo, passing the current instrument as a
        /// short. Only Style marks the track changed here. Request code 9006 is matched in
        /// OnActivityResult.
        /// </summary>
        void LeftTextButtonClick(object sender, EventArgs e)
        {
            if (EditorType == EditorUIMode.Style || EditorType == EditorUIMode.Solo)
            {
                if (EditorType == EditorUIMode.Style)
                {
                    TrackActivity.WasChanged = true;
                }
                var h = Guid.NewGuid().ToString();
                using (var intent = new Intent(Activity, typeof(SelectInstrumentActivity)))
                {
                    intent.PutExtra("activityGuid", h);
                    intent.PutExtra("selectedInstrument", (short)CurrentTrack.Instrument);
                    Activity.StartActivityForResult(intent, 9006);
                }
            }
        }

        /// <summary>
        /// Applies any returned intent for request 9006 whatever the resultCode is. A missing
        /// "selectedInstrument" extra yields instrument 0.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if(requestCode == 9006 && data != null)
            {
                InstrumentChanged(data.GetIntExtra("selectedInstrument", 0));
            }
        }

        

        /// <summary>
        /// Writes the index back as a byte, updates the left label from the same list, then
        /// preloads the changed track in the player. The index must be valid for the instrument
        /// list.
        /// </summary>
        void InstrumentChanged(int selectedInstrument)
        {
            var instrumentsList = Resolve<InstrumentsService>().Instruments;
            CurrentTrack.Instrument = (byte)selectedInstrument;
            SetInstrumentString(instrumentsList[selectedInstrument]);
            Resolve<Player>().Preload(CurrentTrack);
        }

        void SetInstrumentString(string instrName)
        {
            _leftTextButton.Text = instrName;
        }

        /// <summary>
        /// Marks the song or track changed, depending on the editor type. It then stores the track,
        /// song, current section and a song-mode flag under one GUID for SectionsEditorActivity,
        /// started with request code 11.
        /// </summary>
        void OnRightButtonClicked()
        {
            if (EditorType == EditorUIMode.UserSong)
            {
                SongActivity.WasChanged = true;
            }
            else
            {
                TrackActivity.WasChanged = true;
            }
            var h = Guid.NewGuid().ToString();
            NavigationRepository.SetOrReplaceObject("trackForSections", CurrentTrack, h, true);
            NavigationRepository.SetOrReplaceObject("songForSections", CurrentSong, h, true);
            // The section is null when the host is not a TrackEditorBaseActivity, because of the
            // as cast and the ?. operator.
            NavigationRepository.SetOrReplaceObject("currentSection", (Activity as TrackEditorBaseActivity)?.Section, h, true);
            // True only for EditorUIMode.Song, so a UserSong editor passes false.
            NavigationRepository.SetOrReplaceObject("songMode", (EditorType == EditorUIMode.Song), h, true);
            var intent = new Intent(Activity, typeof(SectionsEditorActivity));
            intent.PutExtra("activityGuid", h);
            Activity.StartActivityForResult(intent, 11);
        }
                
        void RightTextButtonClick(object sender, EventArgs e)
        {
            OnRightButtonClicked();
        }

        /// <summary>
        /// Only meaningful outside UserSong mode; in UserSong mode _rightTextButton is never
        /// assigned.
        /// </summary>
        public void SetSectionString(string sName)
        {
            _rightTextButton.Text = sName;
        }

        /// <summary>
        /// Dispatches on the stored _mBtnMode, not on the button label. Clear calls into the host
        /// as a DrumsEditorActivity to clear the section's events.
        /// </summary>
        async void OnCenterButtonClicked(object sender, EventArgs e)
        {
            Type _type;
            int _requestCode;
            switch(_mBtnMode)
            {
                case MiddleButtonMode.Clear:
                    (Activity as DrumsEditorActivity).ClearSectionEvents();
                    break;
                case MiddleButtonMode.Save:
                    (Activity as BaseBarActivity).PreventPlayerAutostop();
                    _type = null;
                    _requestCode = -1;
                    var h = Guid.NewGuid().ToString();
                    // UserSong opens SaveSongDialogActivity with request 15. Drumset and Style
                    // open SaveTrackDialogActivity with request 16 and an is_style flag. Any other
                    // type leaves _type null, so nothing starts.
                    if (EditorType == EditorUIMode.UserSong)
                    {
                        //save song                        
                        _requestCode = 15;
                        NavigationRepository.SetOrReplaceObject("song_saved", CurrentSong, h, true);
                        _type = typeof(SaveSongDialogActivity);
                    }                        
                    else if(EditorType == EditorUIMode.Drumset || EditorType == EditorUIMode.Style)
                    {
                        _requestCode = 16;
                        //save track
                        NavigationRepository.SetOrReplaceObject("track_saved", CurrentTrack, h, true);
                        NavigationRepository.SetOrReplaceObject("is_style", (EditorType == EditorUIMode.Style), h, true);
                        _type = typeof(SaveTrackDialogActivity);
                    }
                    if(_type != null)
                    {
                        var intent = new Intent(Activity, _type);
                        intent.PutExtra("activityGuid", h);
                        Activity.StartActivityForResult(intent, _requestCode);
                    }                    
                    break;
                case MiddleButtonMode.SaveRemix:
                    // The save runs through SystemHelper.RunExclusivelyAsync. A saved-song
                    // callback is attached only when the network is connected. That callback
                    // deletes the local copy if the song had a LocalId, then reports the save with
                    // 0. WasChanged is cleared after SaveSong completes in either case.
                    await SystemHelper.RunExclusivelyAsync(async () =>
                    {                        
                        SongSavedHandler onSongSaved = null;
                        if (Resolve<INetworkService>().IsNetworkConnected)
                        {
                            onSongSaved = (isNew, isRemix, newSong, localId) =>
                            {
                                if (SongActivity.Song.LocalId.HasValue)
                                {
                                    LocalStorage.Instance.DeleteSong(SongActivity.Song.LocalId.Value);
                                }
                                SongActivity.HandleSongSaved(isNew, isRemix, 0);
                            };

                        }
                        await DataStorageManager.SaveSong(_song, onSongSaved, Activity);
                        SongActivity.WasChanged = false;
                    }, false);
                    break;
                case MiddleButtonMode.Remix:
                    // Playback or preloading is stopped and awaited before the activity moves to
                    // tab 0 and switches into edit mode.
                    var player = Resolve<Player>();
                    if (player.State == PlayerState.Playing || player.State == PlayerState.Preloading)
                    {
                        await player.Stop();
                    }
                    SongActivity.SetActiveTab(0);
                    SongActivity.WasChanged = true;
                    SongActivity.EditMode = true;
                    SongActivity.SwitchEditMode(true);
                    break;
            }
        }

        /// <summary>
        /// Opens the source song by id. Visibility follows InspiredByUser, but this handler checks
        /// InspiredBySong, so it does nothing while that is null.
        /// </summary>
        async void InspiredByClick(object sender, EventArgs e)
        {
            if (_song.InspiredBySong != null)
            {
                await Workspace.RunCommand(new OpenSongCommand(_song.InspiredBySong.Id, SubForm.Page), Activity);
            }
        }

        /// <summary>
        /// Each handler is detached before its view is disposed, and the field is then nulled. Null
        /// checks are needed because each mode creates only one of the two left buttons and one of
        /// the two right buttons. The root view is disposed last, before the base call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                SectionChanged = null;
                if(_leftTextButton != null)
                {
                    _leftTextButton.Click -= LeftTextButtonClick;
                    _leftTextButton.Dispose();
                    _leftTextButton = null;
                }
                if(_leftBtn != null)
                {
                    _leftBtn.Action -= OnLeftButtonClicked;
                    _leftBtn.Dispose();
                    _leftBtn = null;
                }
                if(_centerBtn != null)
                {
                    _centerBtn.Click -= OnCenterButtonClicked;
                    _centerBtn.Dispose();
                    _centerBtn = null;
                }
                if(_rightTextButton != null)
                {
                    _rightTextButton.Click -= RightTextButtonClick;
                    _rightTextButton.Dispose();
                    _rightTextButton = null;
                }
                if(_rightBtn != null)
                {
                    _rightBtn.Action -= OnRightButtonClicked;
                    _rightBtn.Dispose();
                    _rightBtn = null;
                }
                if(View != null)
                {
                    View.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
