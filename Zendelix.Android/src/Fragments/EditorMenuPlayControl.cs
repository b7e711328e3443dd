/*
 * Drives the editor menu's transport row of play/pause, loop, stop, zoom and a mode-dependent left
 * button, all wired to the static Player. The song, or the track and section, come from the
 * constructor or from SetSong/SetTrack. Play picks what to start from them and from the parent
 * menu's EditorType. OnCreateView must run before Appeared, which syncs the buttons with
 * Player.State and subscribes to StateChanged; Appeared(false) unsubscribes. State changes are
 * applied on the UI thread, and going from Playing to Stopped makes the song editor leave
 * fullscreen.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Sequencer;
using Zendelix.Activities;
using Zendelix.Enums;
using Zendelix.Commands.Editors;
using Zendelix.Commands;
using Zendelix.Helper;
using Zendelix.Services;
using Zendelix.Views;
using static Zendelix.Fragments.EditorMenuPlayControl;
using static Zendelix.Graphics.Elements;

namespace Zendelix.Fragments
{
    public class EditorMenuPlayControl : BaseFragment
    {
        /// <summary>
        /// Button wrappers built in OnCreateView from the inflated layout; they stay null until
        /// then, so Appeared and the state handler must not run earlier.
        /// </summary>
        private PlayControlButton _btn_play;
        private RepeatControlButton _btn_repeat;
        private BackwardControlButton _btn_backward;
        private LeftControlButton _btn_left;
        private RightControlButton _btn_right;
        private ZoomInControlButton _btn_zoomIn;
        private ZoomOutControlButton _btn_zoomOut;

        /// <summary>
        /// Play uses _song only when the parent is in song mode, and falls back to _track with
        /// _section otherwise; if neither applies, nothing is started.
        /// </summary>
        private Song _song;
        private Track _track;
        private Section _section;

        /// <summary>
        /// PlayingImpossible is invoked by Play when the song has no accompaniment and every solo
        /// section is empty; it may be null, since it is called with ?.
        /// </summary>
        public ActionDelegate PlayingImpossible { get; set; }
        public ActionDelegate LeftButtonAction { get; set; }
        public ActionDelegate RightButtonAction { get; set; }

        /// <summary>
        /// Palette read from resources in OnCreateView; the nested button classes read these fields
        /// in their constructors, so they must be loaded before any button is created.
        /// </summary>
        private Android.Graphics.Color _color_disabled;
        private Android.Graphics.Color _color_enabled1;
        private Android.Graphics.Color _color_selected1;
        private Android.Graphics.Color _color_enabled2;
        private Android.Graphics.Color _color_selected2;

        /// <summary>
        /// The as-cast yields null unless the parent is an EditorMenuFragment, and OnCreateView,
        /// Play and the button actions dereference it unchecked, so this fragment must be hosted
        /// inside one.
        /// </summary>
        private EditorMenuFragment ParentMenu => ParentFragment as EditorMenuFragment;
        /// <summary>
        /// Base edge length of the play and backward buttons; the repeat, left, right and zoom
        /// buttons use 0.75 of it.
        /// </summary>
        public float ButtonSize { get; set; }

        /// <summary>
        /// State seen on the previous StateChanged, used to tell a stop from Playing apart from a
        /// stop from Paused.
        /// </summary>
        private PlayerState _lastPlayerState;

        /// <summary>
        /// Write-only: setting it runs SwitchFullscreenCommand with the value in the song editor;
        /// in other editor modes it does nothing. The new modifier hides a base member of the same
        /// name.
        /// </summary>
        private new bool SetParentFullscreen
        {
            set
            {
                if (ParentMenu.EditorType == EditorUIMode.Song)
                {
                    var args = new Views.CEditorContainer.EditorTappedEventArgs(value);
                    Workspace.RunCommand(new Commands.SongEditor.SwitchFullscreenCommand(args), Activity);
                }
            }
        }

        /// <summary>
        /// Used by the Xamarin.Android runtime when wrapping an existing Java object.
        /// </summary>
        public EditorMenuPlayControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Used when Android recreates the fragment; song, track, section and callbacks then stay
        /// null until SetSong, SetTrack or the properties supply them.
        /// </summary>
        public EditorMenuPlayControl()
        {
        }

        /// <summary>
        /// Stores what to play and the callbacks; no views exist yet at this point.
        /// </summary>
        public EditorMenuPlayControl(Song song, Track track, Section section, EditorUIMode mode, ActionDelegate playingImpossible, ActionDelegate leftButtonAction, ActionDelegate rightButtonAction)
        {
            PlayingImpossible = playingImpossible;
            LeftButtonAction = leftButtonAction;
            RightButtonAction = rightButtonAction;

            _song = song;
            _track = track;
            _section = section;
        }

        /// <summary>
        /// Toggles the transport: pauses if playing, resumes if paused, otherwise starts playback
        /// under a progress indicator. It is async void because it serves as a button Action;
        /// exceptions from the play calls are reported to Analytics and swallowed.
        /// </summary>
        public async void Play()
        {
            if (PlayerState.Playing == Player.State)
            {
                await Player.Pause(true);
            }
            else if (PlayerState.Paused == Player.State)
            {
                await Player.Pause(false);
            }
            else
                await Helpers.NavigationHelper.WithProgress(async () =>
                {
                    if (_song != null && ParentMenu.EditorType == EditorUIMode.Song)
                    {
                        // Nothing to play means no accompaniment and every solo section without
                        // items, e.g. a new song with one empty solo section; All on an empty
                        // Sections collection is true, so a song with no sections counts as empty
                        // too.
                        if (_song.Accompaniment.Count == 0 && _song.Solo.Sections.All(s => s.Items.Count == 0))
                        {
                            PlayingImpossible?.Invoke();
                            return;
                        }

                        Analytics.TrackEvent(Activity, "Play Song");
                        try
                        {
                            await Player.PlaySong(_song);
                        }
                        catch (Exception e)
                        {
                            Analytics.TrackException("EditorMenuPlayControl-PlaySong", e);
                        }
                    }
                    else if (_track != null)
                    {
                        Analytics.TrackEvent(Activity, $"Play {_track.Type.ToString()}");
                        try
                        {
                            // The style editor plays the track against the chord held in
                            // StylesEditorFragment.UserEventChord; other editors play the track
                            // and section directly.
                            if (EditorUIMode.Style == ParentMenu.EditorType)
                                await Player.PlayStyle(_track, _section, StylesEditorFragment.UserEventChord);
                            else
                                await Player.PlayTrack(_track, _section);
                        }
                        catch (Exception e)
                        {
                            Analytics.TrackException("EditorMenuPlayControl-PlayTrack", e);
                        }
                    }
                }, Activity);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _color_disabled = Resources.GetColor(Resource.Color.ems_play_disabled);
            _color_enabled1 = Resources.GetColor(Resource.Color.ems_play_enabled1);
            _color_selected1 = Resources.GetColor(Resource.Color.ems_play_selected1);
            _color_enabled2 = Resources.GetColor(Resource.Color.ems_play_enabled2);
            _color_selected2 = Resources.GetColor(Resource.Color.ems_play_selected2);
            // E.g. a 64-pixel minimum gives 48 for the play and backward buttons, and 36 for the
            // buttons that scale it by a further 0.75.
            ButtonSize = Resources.GetDimension(Resource.Dimension.ems_min_button_size) * 0.75f;

            var view = inflater.Inflate(Resource.Layout.ems_play_control, null);

            #region Buttons

            // Buttons creation
            _btn_play = new PlayControlButton(this, view);
            // Start the repeat button in the player's current loop state.
            _btn_repeat = new RepeatControlButton(this, view);
            _btn_repeat.Pressed = Player.IsLoop;
            _btn_backward = new BackwardControlButton(this, view);

            // The left button icon depends on the editor: Sampler for styles, Note for song and
            // solo; any other mode gets a hidden button with no action.
            switch (ParentMenu.EditorType)
            {
                case EditorUIMode.Song:
                    _btn_left = new LeftControlButton(this, view, Note);
                    _btn_left.Action = () => { ParentMenu.LeftUpPressed?.Invoke(); };
                    break;
                case EditorUIMode.Style:
                    _btn_left = new LeftControlButton(this, view, Sampler);
                    _btn_left.Action = () => { ParentMenu.LeftUpPressed?.Invoke(); };
                    break;
                case EditorUIMode.Solo:
                    _btn_left = new LeftControlButton(this, view, Note);
                    _btn_left.Action = () => { ParentMenu.LeftUpPressed?.Invoke(); };
                    break;
                default:
                    _btn_left = new LeftControlButton(this, view, Note) { Visible = false };
                    break;
            }

            // The right button is created but always hidden and given no action.
            _btn_right = new RightControlButton(this, view) { Visible = false };

            // Buttons actions
            _btn_play.Action = Play;
            // Flips the global loop flag and mirrors it on the button in one chained assignment.
            _btn_repeat.Action = () => _btn_repeat.Pressed = Player.IsLoop = !Player.IsLoop;
            // The resulting Stopped state change disables this button again through
            // Player_StateChanged.
            _btn_backward.Action = async () => await Player.Stop();
            _btn_zoomIn = new ZoomInControlButton(this, view);
            _btn_zoomIn.Action = () =>
            {
                // In the drums editor's piano mode, zoom is handled by the activity itself instead
                // of a ZoomInCommand.
                if (ParentMenu.Activity is DrumsEditorActivity d && d.PianoMode)
                {
                    d.TogglePianoZoom(true);
                    return;
                }
                // Requires the host Activity to implement IZoomableContainer; the cast throws
                // otherwise.
                Workspace.RunCommand(new ZoomInCommand(((IZoomableContainer)Activity).GetZoomableContainer()), Activity);
            };
            _btn_zoomOut = new ZoomOutControlButton(this, view);
            _btn_zoomOut.Action = () =>
            {
                if (ParentMenu.Activity is DrumsEditorActivity d && d.PianoMode)
                {
                    d.TogglePianoZoom(false);
                    return;
                }
                Workspace.RunCommand(new ZoomOutCommand(((IZoomableContainer)Activity).GetZoomableContainer()), Activity);
            };
            // The song editor shows no zoom buttons.
            if (ParentMenu.EditorType == EditorUIMode.Song)
            {
                _btn_zoomIn.Visible = false;
                _btn_zoomOut.Visible = false;
            }

            // Tells the player whether it is running for the song editor or for another editor
            // mode.
            Player.InitMode(ParentMenu.EditorType == EditorUIMode.Song);

            #endregion Buttons

            return view;
        }

        /// <summary>
        /// Called by the owner when the menu is shown or hidden. On show, the handler runs once by
        /// hand so the buttons match the current state before subscribing. On hide it is removed,
        /// so the static Player no longer calls into this fragment.
        /// </summary>
        public void Appeared(bool state)
        {
            if (state)
            {
                Player_StateChanged(null, EventArgs.Empty);
                Player.StateChanged += Player_StateChanged;
                _btn_repeat.Pressed = Player.IsLoop;
            }
            else
            {
                Player.StateChanged -= Player_StateChanged;
            }
        }

        private void Player_StateChanged(object sender, EventArgs e)
        {
            // Skip once disposed or detached from its activity, and otherwise marshal the button
            // updates onto the UI thread.
            if (!_isDisposed && Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    switch (Player.State)
                    {
                        case PlayerState.Playing:
                            _btn_play.Switched = true;
                            _btn_backward.Enabled = true;
                            break;
                        case PlayerState.Stopped:
                            _btn_play.Switched = false;
                            _btn_backward.Enabled = false;
                            // Leave fullscreen only when playback stops straight from Playing;
                            // stopping from Paused leaves fullscreen as it is.
                            if (_lastPlayerState == PlayerState.Playing)
                                SetParentFullscreen = false;
                            break;
                        case PlayerState.Paused:
                            _btn_play.Switched = false;
                            _btn_backward.Enabled = true;
                            break;
                        default:
                            throw new ArgumentException("Invalid state: " + Player.State.ToString());
                    }
                    // Remember the state for the next transition check.
                    _lastPlayerState = Player.State;
                });
            }
        }

        /// <summary>
        /// Takes effect on the next Play from the stopped state; current playback is not touched.
        /// </summary>
        public void SetSong(Song song)
        {
            _song = song;
        }

        public void SetTrack(Track track, Section section)
        {
            _track = track;
            _section = section;
        }

        /// <summary>
        /// Disposes the play, repeat, backward, left and right wrappers and nulls them so a second
        /// call skips them, then disposes the root view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_btn_play != null)
                {
                    _btn_play.Dispose();
                    _btn_play = null;
                }

                if (_btn_repeat != null)
                {
                    _btn_repeat.Dispose();
                    _btn_repeat = null;
                }

                if (_btn_backward != null)
                {
                    _btn_backward.Dispose();
                    _btn_backward = null;
                }

                if (_btn_left != null)
                {
                    _btn_left.Dispose();
                    _btn_left = null;
                }

                if (_btn_right != null)
                {
                    _btn_right.Dispose();
                    _btn_right = null;
                }

                if (View != null)
                    View.Dispose();
            }

            base.Dispose(disposing);
        }

        public enum PlayerAction
        {
            Play, Pause, Stop, None
        }

        /// <summary>
        /// Parameterless callback type used for the owner callbacks.
        /// </summary>
        public delegate void ActionDelegate();

        /// <summary>
        /// Given the Play and Pause icons; Player_StateChanged sets Switched to true only while
        /// playing.
        /// </summary>
        private class PlayControlButton : StateControlButton
        {
            public PlayControlButton(EditorMenuPlayControl container, View view) : base(
                    container._color_enabled1, container._color_disabled, container._color_selected1,
                    container.ButtonSize,
                    view, Resource.Id.ems_play_play,
                    Graphics.Elements.Play, Pause)
            { }
        }

        /// <summary>
        /// Toggle button taking two enabled and two selected colors; its Pressed state mirrors
        /// Player.IsLoop.
        /// </summary>
        private class RepeatControlButton : FixedControlButton
        {
            public RepeatControlButton(EditorMenuPlayControl container, View view) : base(
                    container._color_enabled2, container._color_enabled1, container._color_disabled,
                    container._color_selected2, container._color_selected1,
                    container.ButtonSize * 0.75f,
                    view, Resource.Id.ems_play_repeat, Repeat)
            { }
        }

        /// <summary>
        /// Starts disabled and is enabled only while the player is playing or paused.
        /// </summary>
        private class BackwardControlButton : ControlButton
        {
            public BackwardControlButton(EditorMenuPlayControl container, View view) : base(
                    container._color_enabled1, container._color_disabled, container._color_selected1,
                    container.ButtonSize,
                    view, Resource.Id.ems_play_backward, StepBackward)
            { Enabled = false; }
        }

        private class LeftControlButton : ControlButton
        {
            public LeftControlButton(EditorMenuPlayControl container, View view, GetIconDelegate getIcon) : base(
                    container._color_enabled2, container._color_disabled, container._color_selected2,
                    container.ButtonSize * 0.75f,
                    view, Resource.Id.ems_play_left, getIcon)
            { }
        }

        private class RightControlButton : ControlButton
        {
            public RightControlButton(EditorMenuPlayControl container, View view) : base(
                    container._color_enabled2, container._color_disabled, container._color_selected2,
                    container.ButtonSize * 0.75f,
                    view, Resource.Id.ems_play_right, Metronome)
            { }
        }

        private class ZoomInControlButton : ControlButton
        {
            public ZoomInControlButton(EditorMenuPlayControl container, View view) : base(
                    container._color_enabled2, container._color_disabled, container._color_selected2,
                    container.ButtonSize * 0.75f,
                    view, Resource.Id.ems_play_zoom_in, ZoomIn)
            { }
        }

        private class ZoomOutControlButton : ControlButton
        {
            public ZoomOutControlButton(EditorMenuPlayControl container, View view) : base(
                    container._color_enabled2, container._color_disabled, container._color_selected2,
                    container.ButtonSize * 0.75f,
                    view, Resource.Id.ems_play_zoom_out, ZoomOut)
            { }
        }
    }
}
