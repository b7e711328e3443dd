/*
 * Hosts the editor's menu, wiring three child fragments (play control, options and tempo slider)
 * to the current track, section and song. Callers hand in data through the constructor or through
 * SetSong, PassSong and SetTrack. OnCreateView then pushes whatever is stored into the child
 * fragments; setters called after that push to the children directly. The slider means two
 * different things. In Song mode it is a relative factor applied to the song's main tempo. In
 * every other mode it is the track's tempo itself.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Sequencer;

namespace Zendelix.Fragments
{
    public class EditorMenuFragment : BaseFragment
    {
        #region Properties

        public Action SectionChanged { get; set; }

        public Action LeftUpPressed { get; set; }

        public Action RightUpPressed { get; set; }

        public EditorMenuPlayControl PlayControl
        {
            get { return _play_control; }
        }

        public EditorUIMode EditorType
        {
            get { return _editorType; }
            set { _editorType = value; }
        }

        /// <summary>
        /// True when the info tab case view is hidden (Gone). Reads false before the view exists,
        /// and setting it does nothing until then.
        /// </summary>
        public bool IsInfoTabCase
        {
            get
            {
                if (_viewInfoTabCase == null)
                    return false;
                else
                    return (_viewInfoTabCase.Visibility == ViewStates.Gone);
            }

            set
            {
                if (_viewInfoTabCase != null)
                {
                    if (value == true)
                        _viewInfoTabCase.Visibility = ViewStates.Gone;
                    else
                        _viewInfoTabCase.Visibility = ViewStates.Visible;
                }
            }
        }

        public MiddleButtonMode MBtnMode
        {
            get { return _options.MBtnMode; }
            set { _options.MBtnMode = value; }
        }

        /// <summary>
        /// In Song mode the given value is stored as the song's player tempo and shown as text,
        /// while the slider itself is reset to its neutral default position. In other modes the
        /// value moves the slider directly.
        /// </summary>
        public int TempoSliderValue
        {
            get { return _slider.Value; }
            set
            {
                if (_editorType == EditorUIMode.Song)
                {
                    _slider.Value = EditorMenuSlider.SongDefaultValue;
                    _options.CurrentSong.PlayerSettings.Tempo = value;
                    _slider.TextValue = value.ToString();
                }
                else
                {
                    _slider.Value = value;
                }
            }
        }

        #endregion

        #region Vars

        private Zendelix.Sequencer.Section _section;
        private Zendelix.Sequencer.Track _track;
        private Zendelix.Sequencer.Song _song;
        private EditorUIMode _editorType;

        #endregion

        #region UI elements

        private EditorMenuPlayControl _play_control;
        private EditorMenuSlider _slider;
        private EditorMenuOptions _options;
        private LinearLayout _sliderGroupContainer;
        private LinearLayout _sliderContainer;
        private View _viewInfoTabCase;

        #endregion

        #region ctor

        public EditorMenuFragment() : base() { }

        public EditorMenuFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        /// <summary>
        /// The track is stored now and passed to the child fragments only when the view is created.
        /// </summary>
        public EditorMenuFragment(Track track, EditorUIMode editorType) : base()
        {
            _track = track;
            EditorType = editorType;
        }

        #endregion

        #region Методы жизненного цикла

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The result is forwarded to the options fragment, which may have started the
            // activity.
            if (_options != null)
            {
                _options.OnActivityResult(requestCode, resultCode, data);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The child fragments are looked up by id below, so this layout is where they must be
            // declared.
            var view = inflater.Inflate(Resource.Layout.EditorMenuFragment, null);

            _sliderGroupContainer = view.FindViewById<LinearLayout>(Resource.Id.slider_group_container);
            _sliderContainer = view.FindViewById<LinearLayout>(Resource.Id.slider_container);

            _play_control = (EditorMenuPlayControl)ChildFragmentManager.FindFragmentById(Resource.Id.play_control);
            _play_control.SetTrack(_track, _section);
            _play_control.SetSong(_song);

            _options = (EditorMenuOptions)ChildFragmentManager.FindFragmentById(Resource.Id.options);
            _options.EditorType = _editorType;
            _options.CurrentSong = _song;
            _options.CurrentTrack = _track;
            // SectionChanged is read each time the event fires, not when it is subscribed, so a
            // handler assigned after view creation still receives it.
            _options.SectionChanged += () =>
            {
                if (SectionChanged != null)
                    SectionChanged();
            };

            _viewInfoTabCase = view.FindViewById(Resource.Id.info_tab_case);

            _slider = (EditorMenuSlider)ChildFragmentManager.FindFragmentById(Resource.Id.slider);
            _slider.EditorType = _editorType;

            // In Song mode _song must already be set through SetSong or PassSong, because its main
            // tempo is read here. Other modes need _track, and use 120 when the track has no
            // tempo.
            if (_editorType == EditorUIMode.Song)
            {
                _slider.Value = EditorMenuSlider.SongDefaultValue;
                _slider.TextValue = _song.Main.Tempo.ToString();
            }
            else
            {
                _slider.Value = _track.Tempo ?? 120;
            }

            // The handler is attached only after the initial value is set, so that setup does not
            // count as a user change.
            _slider.ValueChanged = TempoChanged;

            // On a phone in landscape, every mode except Song starts with the options and the
            // slider group hidden.
            if ((_editorType != EditorUIMode.Song) && PlatformHelper.IsPhone && PlatformHelper.IsLandscape)
            {
                SwitchMenuVisibility(false);
            }

            if (EditorType == EditorUIMode.Solo)
            {
                _sliderContainer.Visibility = ViewStates.Gone;
            }

            return view;
        }

        #endregion

        /// <summary>
        /// Переключение видимости секционных кнопок
        /// </summary>
        /// <param name="state">If set to <c>true</c> state.</param>
        public void SwitchMenuVisibility(bool state)
        {
            // Showing and hiding _options goes through a fragment transaction, which Commit only
            // schedules, while the slider group's visibility changes immediately.
            if (state)
            {
                ChildFragmentManager.BeginTransaction().Show(_options).Commit();
                _sliderGroupContainer.Visibility = ViewStates.Visible;
            }
            else
            {
                ChildFragmentManager.BeginTransaction().Hide(_options).Commit();
                _sliderGroupContainer.Visibility = ViewStates.Gone;
            }
        }

        public void Appeared(bool state)
        {
            if (_play_control != null)
            {
                _play_control.Appeared(state);
            }
        }

        /// <summary>
        /// Any playing or paused playback is stopped and awaited before the tempo changes. In Song
        /// mode the slider position scales the song's main tempo (120 when it has none), and the
        /// result goes to the player settings and the slider text. In other modes the raw position
        /// becomes the track tempo.
        /// </summary>
        private async void TempoChanged(int tempo)
        {
            // Stop player if it is not stop now
            if ((Player.State == PlayerState.Playing) ||
                (Player.State == PlayerState.Paused))
                await Player.Stop();

            if (_editorType == EditorUIMode.Song)
            {
                var newTempo = GetActualTempo(_song.Main.Tempo ?? 120, tempo);
                _song.PlayerSettings.Tempo = newTempo;
                _slider.TextValue = newTempo.ToString();
            }
            else
                _track.Tempo = tempo;
        }

        /// <summary>
        /// _song is left unchanged here. _options exists only after OnCreateView.
        /// </summary>
        public void SetSongForOptions(Song song)
        {
            _options.CurrentSong = song;
        }

        /// <summary>
        /// Unlike PassSong, this also resets the slider to its default position and shows the
        /// song's main tempo.
        /// </summary>
        public void SetSong(Song song)
        {
            _song = song;

            if (_play_control != null)
            {
                _play_control.SetSong(song);
            }

            if (_slider != null)
            {
                _slider.Value = EditorMenuSlider.SongDefaultValue;
                _slider.TextValue = song.Main.Tempo.ToString();
            }
        }

        // передача в контрол настроек без установки слайдера в положение по умолчанию и установке значения секции таймера
        public void PassSong(Song song)
        {
            _song = song;
        }

        /// <summary>
        /// The slider is moved to the track tempo, or to 120 when the track has none.
        /// </summary>
        public void SetTrack(Track track, Section section)
        {
            _track = track;
            _section = section;

            if (_play_control != null)
            {
                _play_control.SetTrack(track, section);
            }

            if (_slider != null)
            {
                _slider.Value = track.Tempo ?? 120;
            }
        }

        /// <summary>
        /// Result is the slider position times the multiplier times the tempo, rounded with
        /// Math.Round's default round-half-to-even rule. For example, if position times multiplier
        /// came to 1.1 and the tempo were 120, the result would be 132.
        /// </summary>
        private int GetActualTempo(int tempo, int sliderPos)
        {
            return (int)Math.Round((sliderPos * EditorMenuSlider.SongValueMultiplier) * tempo);
        }

        public void SetMiddleButtonTitle(string title)
        {
            _options.CenterButton.Text = title;
        }

        public void SetRightButtonTitle(string title)
        {
            _options.SetSectionString(title);
        }

        #region Методы IDisposable

        /// <summary>
        /// Clears the outward delegates so subscribers are no longer referenced, then disposes each
        /// child fragment and view and nulls its field.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SectionChanged = null;

                LeftUpPressed = null;

                RightUpPressed = null;

                if (_play_control != null)
                {
                    _play_control.Dispose();
                    _play_control = null;
                }

                if (_slider != null)
                {
                    _slider.Dispose();
                    _slider = null;
                }

                if (_options != null)
                {
                    _options.Dispose();
                    _options = null;
                }

                if (_sliderContainer != null)
                {
                    _sliderContainer.Dispose();
                    _sliderContainer = null;
                }

                if (_sliderGroupContainer != null)
                {
                    _sliderGroupContainer.Dispose();
                    _sliderGroupContainer = null;
                }

                if (_viewInfoTabCase != null)
                {
                    _viewInfoTabCase.Dispose();
                    _viewInfoTabCase = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
