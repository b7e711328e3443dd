using Android.Graphics.Drawables;
using System;
using System.Drawing;
using Android.OS;
using Android.Support.V7.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Zendelix.Activities;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Sequencer;
using Zendelix.Views;
using Android.Content;
using Zendelix.Graphics;
using ActionMode = Android.Support.V7.View.ActionMode;

namespace Zendelix.Fragments
{
    /// <summary>
    /// Base for the track editor fragments. It inflates the shared layout and finds the foreground
    /// container and the two-way scroller, and subclasses create _editorContainer after calling its
    /// OnViewCreated. It also serves as the action mode callback for copying or deleting selected
    /// events, and it opens the signature dialog through a GUID-keyed navigation handoff.
    /// </summary>
    public class TrackEditorBaseFragment : BaseFragment, ActionMode.ICallback
    {
        #region Fields

        protected FrameLayout _foregroundContainer;
        protected HVScrollContainer _editorContainerScroller;
        internal EditorContainerBase _editorContainer;
        private ActionMode _actionMode;

        #endregion

        #region Properties

        internal EditorContainerBase EditorContainer
        {
            get { return _editorContainer; }
        }

        /// <summary>
        /// Null when the hosting activity is not a TrackEditorBaseActivity, for example after
        /// detach.
        /// </summary>
        public TrackEditorBaseActivity EditorActivity => this.Activity as TrackEditorBaseActivity;

        public ActionMode ActionMode
        {
            get { return _actionMode; }
        }

        #endregion

        #region Методы жизненного цыкла

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.TrackEditorBaseFragmentLayout, null);
        }

        public TrackEditorBaseFragment() { }

        public TrackEditorBaseFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _foregroundContainer = view.FindViewById<FrameLayout>(Resource.Id.foreground_container);
            _editorContainerScroller = view.FindViewById<HVScrollContainer>(Resource.Id.content_container);
        }

        #endregion

        #region Прочее

        /// <summary>
        /// Gets the current scroll offset of the editor content.
        /// </summary>
        /// <returns>The current scroll offset.</returns>
        public System.Drawing.PointF GetContentOffset()
        {
            return new System.Drawing.PointF(_editorContainerScroller.ScrollX, _editorContainerScroller.ScrollY);
        }

        public void SetContentOffset(System.Drawing.PointF point)
        {
            // Fractions of the point are truncated to whole pixels before the smooth scroll.
            _editorContainerScroller.SmoothScrollTo(new System.Drawing.Point((int)point.X, (int)point.Y));
        }

        /// <summary>
        /// Does nothing outside a TrackEditorBaseActivity. A track with no name gives an empty
        /// title.
        /// </summary>
        public virtual void Reload()
        {
            if (EditorActivity != null)
            {
                Activity.Title = EditorActivity.Track.Name ?? "";
                EditorContainer.Reload();
                EditorActivity.InfoFragment.Reload(EditorActivity.Track);
            }
        }

        protected virtual void HandleSignatureTapped(object sender, System.EventArgs e)
        {
            ShowSignatureDialog(EditorContainer.Track);
        }

        protected void ShowSignatureDialog(Track track)
        {
            // A fresh GUID keys this dialog's objects in NavigationRepository. The dialog activity
            // receives it as the "activityGuid" extra, so it can fetch the null song and the
            // editor container's current track stored under it.
            var activityGuid = System.Guid.NewGuid().ToString();

            NavigationRepository.SetOrReplaceObject("songForSignature", null, activityGuid, true);

            NavigationRepository.SetOrReplaceObject("trackForSignature", EditorContainer.Track, activityGuid, true);

            using (var intent = new Intent(Activity, typeof(Dialogs.SignatureDialogActivity)))
            {
                intent.PutExtra("activityGuid", activityGuid);
                // The result comes back to the activity's OnActivityResult with request code 31.
                Activity.StartActivityForResult(intent, 31);
                EditorActivity.IsSignatureOpened=true;
            }
        }

        private void CopyChords()
        {
            var selectedEvents = EditorContainer.MainListBase.SelectedEvents;

            // A null or empty selection does nothing.
            if (selectedEvents != null && selectedEvents.Count > 0)
            {
                ClipboardProvider.Instance.SetClipboard(EditorContainer.UIMode, selectedEvents);
                ((AppCompatActivity)Activity).SupportInvalidateOptionsMenu();
                // The events_copied resource is a format string that receives the number of copied
                // events.
                Toast.MakeText(Activity, string.Format(GetString(Resource.String.events_copied), selectedEvents.Count),
                    ToastLength.Short).Show();
            }
        }

        private void DeleteChords()
        {
            var selectedEvents = EditorContainer.MainListBase.SelectedEvents;

            if (selectedEvents != null && selectedEvents.Count > 0)
            {
                EditorContainer.Section.RemoveEvents(selectedEvents);
            }
        }

        #endregion

        #region ActionModeCallback methods

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            mode.MenuInflater.Inflate(Resource.Menu.chords_list_action_menu_layout, menu);

            // The menu icons are replaced by drawn 20 dp graphics, and the using blocks release
            // the item wrappers afterwards.
            using (var copyItem = menu.FindItem(Resource.Id.chords_list_action_menu_copy))
            {
                copyItem.SetIcon(Graphics.Elements.Copy(ScreenHelper.DpToPx(20)));
            }

            using (var removeItem = menu.FindItem(Resource.Id.chords_list_action_menu_delete))
            {
                removeItem.SetIcon(Graphics.Elements.Clean(ScreenHelper.DpToPx(20)));
            }

            // The mode is kept so OnDestroyActionMode can dispose it. Returning true lets the
            // action mode start.
            _actionMode = mode;

            return true;
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // False means the menu is never changed after creation.
            return false;
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.chords_list_action_menu_copy:
                    CopyChords();
                    break;

                case Resource.Id.chords_list_action_menu_delete:
                    DeleteChords();
                    break;

                default:
                    // Unknown items return false without finishing the mode.
                    return false;
            }

            // Finishing the mode leads to OnDestroyActionMode, which clears the selection.
            mode.Finish();
            return true;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            EditorContainer.MainListBase.ClearSelection();

            if (_actionMode != null)
            {
                _actionMode.Dispose();
                _actionMode = null;
            }
        }

        #endregion

        #region Методы IDisposable

        /// <summary>
        /// Disposes the editor container before the scroller that hosts it, then the root view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_editorContainer != null)
                {
                    _editorContainer.Dispose();
                    _editorContainer = null;
                }

                if (_editorContainerScroller != null)
                {
                    _editorContainerScroller.Dispose();
                    _editorContainerScroller = null;
                }

                if (View != null)
                {
                    View.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
