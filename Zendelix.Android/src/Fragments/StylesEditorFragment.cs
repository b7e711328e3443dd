/*
 * Styles editor screen built on TrackEditorBaseFragment. Once the base has found the scroller, it
 * creates a StylesContainer and attaches its ruler, left list and signature corner to the scroller
 * as fixed edges. It then shows the activity's section and syncs the playing-position markers. The
 * menu's left button opens a lazily built toolbox for picking a chord. The chosen chord is
 * persisted in settings and read back through the static UserEventChord.
 */
using System;

namespace Zendelix.Fragments
{
    public class StylesEditorFragment : TrackEditorBaseFragment
    {
        private bool _extendHeight = false;

        #region Properties

        private Views.EditorToolbox EditorToolbox { get; set; }

        internal Views.StylesContainer EditorContainer => _editorContainer as Views.StylesContainer;

        /// <summary>
        /// Phones get 185 dp. Other devices get 270 dp, or 333 dp when _extendHeight is set.
        /// </summary>
        private float EditorToolboxHeight
        {
            get
            {
                if (Helpers.PlatformHelper.IsPhone)
                {
                    return Helpers.ScreenHelper.DpToPx(185);
                }
                return Helpers.ScreenHelper.DpToPx(270 + (_extendHeight ? 63 : 0));
            }
        }

        private static Services.ISettingsManager SettingsManager
        {
            get { return Services.Container.Instance.Resolve<Services.ISettingsManager>(); }
        }

        /// <summary>
        /// Each read goes back to the settings store. When nothing is stored, a C major chord is
        /// built and returned, but it is not saved.
        /// </summary>
        public static Sequencer.EventChord UserEventChord
        {
            get
            {
                var result = SettingsManager.GetObject<Sequencer.EventChord>("StylesEditor.EventChord");

                if (result == null)
                {
                    var chordServices = Services.Container.Instance.Resolve<Services.ChordService>();
                    result = new Sequencer.EventChord
                    {
                        Id = chordServices.Major.Id,
                        Formula = chordServices.Major.ToFormula(Services.Semitone.C),
                        Root = Services.Semitone.C
                    };
                }

                return result;
            }
            set
            {
                SettingsManager.SetObject("StylesEditor.EventChord", value);
            }
        }

        /// <summary>
        /// Looks up the chord's descriptor by id and renders its notes from the root and split bass
        /// as one comma-separated string, which is then split into an array.
        /// </summary>
        public static string[] UserEventChordNotes
        {
            get
            {
                var chordServices = Services.Container.Instance.Resolve<Services.ChordService>();
                var chordDescriptor = chordServices.FindById(UserEventChord.Id);

                return chordServices.ToNotesString(
                    chordDescriptor, UserEventChord.Root, UserEventChord.SplitBass).Split(',');
            }
        }

        #endregion

        #region ctor

        public StylesEditorFragment() { }

        public StylesEditorFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        #endregion

        #region Методы жизненного цыкла

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            // The base call must come first, because it is what finds _editorContainerScroller.
            base.OnViewCreated(view, savedInstanceState);

            _editorContainer = new Views.StylesContainer(_editorContainerScroller, this.EditorActivity.UIMode, Activity);

            // The content is offset by the left list's width and the ruler's height, so it scrolls
            // next to those fixed panels rather than under them.
            _editorContainerScroller.LeftMargin = (int)_editorContainer.VerticalListWidth;
            _editorContainerScroller.TopMargin = (int)_editorContainer.RullerHeight;
            _editorContainerScroller.ContentContainer = _editorContainer.NativeView;

            _editorContainer.Ruller.NativeView.ParentScrollView = _editorContainerScroller;
            _editorContainerScroller.TopContainer = _editorContainer.Ruller.NativeView;
            _editorContainerScroller.LeftContainer = _editorContainer.VerticalList.NativeView;
            _editorContainerScroller.LeftTopContainer = _editorContainer.SignatureLayer.NativeView;
            // Pinch gestures on the scroller are passed on to the main list.
            _editorContainerScroller.OnPinched += (Enums.GestureRecognizerState recognizerState,
                float recognizerScale, float spanX, float spanY) =>
            {
                _editorContainer.MainListBase.OnPinched(recognizerState, recognizerScale, spanX, spanY);
            };
            
            if (EditorActivity.EditEnabled)
            {
                EditorContainer.SignatureTapped += HandleSignatureTapped;
            }

            // Replaces any handler previously assigned to the menu's left button.
            EditorActivity.EditorMenu.LeftUpPressed = ShowSampler;

            if (EditorActivity.Section != null)
            {
                EditorActivity.EditorMenu.SetTrack(EditorActivity.Track, EditorActivity.Section);

                EditorContainer.ShowSection(EditorActivity.Track, EditorActivity.Section);

                // The button title is the localized string keyed by "section_" followed by the
                // section type's name.
                EditorActivity.EditorMenu.SetRightButtonTitle(
                    GetString("section_" + EditorActivity.Section.Type.ToString()));
            }

            // The playing position is set up and its markers synced before the container is told
            // it has appeared. The chord marker may not exist, hence the null check.
            EditorContainer.InitPlayingPosition();
            EditorContainer.PlayingPosition.SyncCurrPosition();
            EditorContainer.PlayingPositionRuller.SyncCurrPosition();
            EditorContainer.PlayingPositionChords?.SyncCurrPosition();
            _editorContainer.Appeared(true);

            if (EditorActivity.StartWithEditMode)
            {
                EditorActivity.WasChanged = true;
                EditorContainer.SwitchEditMode();
            }
        }

        private void InitToolbox()
        {
            // Built only once. The toolbox starts at the screen's bottom edge with full screen
            // width, and it is added hidden to the activity's root container.
            if (EditorToolbox == null)
            {
                EditorToolbox = new Views.EditorToolbox(null, EditorActivity.ActivityRootContainer, this.Activity,
                    new System.Drawing.RectangleF(0, Helpers.PlatformHelper.ScreenHeight,
                    Helpers.PlatformHelper.ScreenWidth, EditorToolboxHeight));
                // A picked chord is persisted first, so the left panel refresh then reads the new
                // chord.
                EditorToolbox.ChordChanged = (Sequencer.EventChord chord) =>
                {
                    UserEventChord = chord;
                    EditorContainer.RefreshLeftPanel();
                };
                EditorToolbox.ToolboxShown += HandleToolboxShown;
                EditorToolbox.NativeView.Visibility = Android.Views.ViewStates.Gone;

                ((Android.Views.ViewGroup)EditorActivity.ActivityRootContainer).AddView(EditorToolbox.NativeView);
            }
        }

        /// <summary>
        /// While the toolbox is shown, the editor is disabled and the menu container is hidden.
        /// Hiding the toolbox reverses both.
        /// </summary>
        private void HandleToolboxShown(bool toggle)
        {
            EditorContainer.NativeView.Enabled = !toggle;
            EditorToolbox.NativeView.Visibility = toggle ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            EditorActivity.MenuContainer.Visibility = toggle ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
        }

        private void ShowSampler()
        {
            InitToolbox();

            EditorToolbox.Show(true, null, UserEventChord);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && EditorToolbox != null)
            {
                EditorToolbox.Dispose();
                EditorToolbox = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
