/*
 * Hosts the song editor in an activity. When the scroller raises its layout event, the fragment
 * builds the editor container and the hidden guitar and piano fingering panels, then wires the
 * container's callbacks. Copy/delete and paste run through a support action mode. _contextMode
 * must be set before the mode starts, because OnCreateActionMode reads it to pick the menu.
 * _actionPerformed tells OnDestroyActionMode whether the user acted or just dismissed. The
 * signature dialog is a separate activity that gets the song through NavigationRepository.
 */
using System;
using System.Drawing;
using System.Linq;

using Android.OS;
using Android.Views;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using Android.Support.V7.View;

using Zendelix.Views;
using Zendelix.Sequencer;
using Zendelix.Activities;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Graphics;
using Zendelix.Renderers;
using Zendelix.Dialogs;
using Zendelix.Enums;
using Zendelix.Commands.SongEditor;

using ActionMode = Android.Support.V7.View.ActionMode;

namespace Zendelix
{
	public class SongEditorFragment : BaseFragment, ActionMode.ICallback
	{
		private ScrollViewEx editorContainerScroller;
		private CEditorContainer editorContainer;

		private Fingering guitarFingering;
		private PianoChords pianoFingering;

		private Song _song;
		/// <summary>
		/// Point where paste was requested; PasteChords reads it.
		/// </summary>
		private PointF _pastePoint;
		/// <summary>
		/// The active action mode, or null. It is set in OnCreateActionMode and cleared in
		/// OnDestroyActionMode.
		/// </summary>
		private ActionMode _actionMode;
		private ChordsContextMode _contextMode;
		/// <summary>
		/// True when the mode ends through an action or an internal copy cancel, so the selection
		/// is kept.
		/// </summary>
		private bool _actionPerformed;
	
		internal CEditorContainer EditorContainer
		{
			get { return editorContainer; }
		}

		public ScrollViewEx ContainerScroller
		{
			get { return editorContainerScroller; }
		}

		public SongEditorActivity EditorActivity
		{
			get { return Activity as SongEditorActivity; }
		}

		public Fingering GuitarFingering
		{
			get { return guitarFingering; }
		}

		public PianoChords PianoFingering
		{
			get { return pianoFingering; }
		}

		/// <summary>
		/// Guitar panel height: 150 dp on phones and 250 dp otherwise, plus the renderer's title
		/// height.
		/// </summary>
		public static float ChordsFingeringHeight
		{
			get 
			{
				return PlatformHelper.IsPhone ? ScreenHelper.DpToPx(150) + GuitarChordFingeringRenderer.TitleHeight : 
					ScreenHelper.DpToPx(250) + GuitarChordFingeringRenderer.TitleHeight;
			}
		}

		/// <summary>
		/// Piano panel height: 200 dp on phones and 135 dp otherwise.
		/// </summary>
		public static float PianoChordsHeight
		{
			get
			{
				return PlatformHelper.IsPhone ? ScreenHelper.DpToPx(200) : ScreenHelper.DpToPx(135);
			}
		}

		/// <summary>
		/// Runtime wrapper constructor; it leaves _song null.
		/// </summary>
		public SongEditorFragment(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		public SongEditorFragment(Song song)
		{
			_song = song;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.SongEditorLayout, null);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			editorContainerScroller = view.FindViewById<ScrollViewEx>(Resource.Id.editorContainerScroller);
			// Building the editor is deferred to this layout event instead of happening here.
			editorContainerScroller.OnLayoutTriggered += HandleOnLayoutTriggered;
		}

		/// <summary>
		/// Runs on the scroller's first layout pass only, as the scroller raises the event once;
		/// that pass builds the container and fingering panels.
		/// </summary>
		private void HandleOnLayoutTriggered(bool changed, int left, int top, int right, int bottom)
		{
			// Builds only while the scroller and the activity still have live Java peers; a zero
			// Handle means the peer is gone.
			if (editorContainerScroller != null && editorContainerScroller.Handle != IntPtr.Zero &&
			    EditorActivity.Handle != IntPtr.Zero)
			{
				editorContainer = new CEditorContainer(editorContainerScroller, editorContainerScroller.Context);
				editorContainer.IsEditMode = EditorActivity.StartWithEditMode;
				editorContainer.FullscreenToggled += HandleFullscreenToggled;
				editorContainer.ShowCopyDelete = ShowCopyDeleteMenu;
				editorContainer.ShowPaste = ShowPasteMenu;
				editorContainer.CopyCancelled = ChordsCopyCancelled;
				// Passes the changed events to the panel matching the current chords mode; any
				// other mode ignores them.
				editorContainer.TabsChanged += events =>
					{
						if (Settings.ChordsMode == ChordsMode.Guitar)
						{
							guitarFingering.SetChords(events);
						}
						else if (Settings.ChordsMode == ChordsMode.Piano)
						{
							pianoFingering.SetChords(events);
						}
					};

				editorContainer.ToolboxSettingsTouched += () =>
					{
						ShowSignatureDialog();
					};

				editorContainerScroller.AddElement(editorContainer);

				// Both the menu's left-up button and the toolbox settings touch open the signature
				// dialog.
				EditorActivity.EditorMenu.LeftUpPressed = ShowSignatureDialog;

				// Both fingering panels start hidden and are added full width to the activity's
				// root container, at the heights defined above.
				guitarFingering = new Fingering(editorContainerScroller.Context);
				guitarFingering.Visibility = ViewStates.Gone;
				(Activity as SongEditorActivity).ActivityRootContainer.AddView(guitarFingering, new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)ChordsFingeringHeight));

				pianoFingering = new PianoChords(editorContainerScroller.Context);
				pianoFingering.Visibility = ViewStates.Gone;
				(Activity as SongEditorActivity).ActivityRootContainer.AddView(pianoFingering, new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)PianoChordsHeight));

				// In edit mode the engine is told to select the first event; this is set before
				// ShowSong runs.
				editorContainer.PlatformEditorEngine.SelectFirstEvent = editorContainer.IsEditMode;
				editorContainer.ShowSong(_song);
				editorContainer.PlayingPosition.SyncCurrSectionBar();
				editorContainer.Appeared(true);

				// Opening in edit mode marks the song as changed and refreshes the activity
				// layout.
				if (editorContainer.IsEditMode)
				{
					EditorActivity.WasChanged = true;
					EditorActivity.UpdateLayout();
				}

				editorContainerScroller.SetChildScaleDetector(editorContainer.NativeView);
			}
		}

		/// <summary>
		/// Creates the toolbox only when none is attached. It sits just below the scroller (y
		/// equals the scroller height), spans the screen width, starts hidden and reports shows and
		/// hides to HandleToolboxShown.
		/// </summary>
		public void InitToolbox()
		{
			if (editorContainer.Toolbox == null)
			{
				var toolbox = new EditorToolbox(editorContainer, editorContainerScroller.Parent as ViewGroup, Activity, new RectangleF(0, editorContainerScroller.Height,
					PlatformHelper.ScreenWidth, (Activity as SongEditorActivity).EditorToolboxHeight));
				toolbox.ToolboxShown += HandleToolboxShown;
				toolbox.NativeView.Visibility = ViewStates.Gone;
				(Activity as SongEditorActivity).ActivityRootContainer.AddView(toolbox.NativeView);
				editorContainer.Toolbox = toolbox;
			}            
		}

		private void ShowSignatureDialog()
		{
			// A new GUID keys both the song and its main track in NavigationRepository and goes to
			// the dialog as the "activityGuid" extra. This ties the stored objects to this one
			// launch.
			var guid = Guid.NewGuid().ToString();

			NavigationRepository.SetOrReplaceObject("songForSignature", _song, guid);
			NavigationRepository.SetOrReplaceObject("trackForSignature", _song.Main, guid);

			using (var intent = new Intent(Activity, typeof(SignatureDialogActivity)))
			{
				intent.PutExtra("activityGuid", guid);

				Activity.StartActivityForResult(intent, 31);
				(Activity as SongEditorActivity).IsSignatureOpened = true;
			}
		}

		private void ShowCopyDeleteMenu(PointF point)
		{
			// Records the menu kind first; a new action mode starts only when none is active.
			_contextMode = ChordsContextMode.CopyDelete;
			if (_actionMode == null)
			{
				(Activity as SongEditorActivity).StartSupportActionMode(this);
			}
		}

		private void CopyChords()
		{
			// Marks the track's buffer as filled, highlights the chosen items and redraws, keeping
			// the selection.
			editorContainer.PlatformEditorEngine.TrackView.BufferHasItems = true;
			editorContainer.PlatformEditorEngine.HighlightChoosenItems();
			editorContainer.PlatformEditorEngine.RedrawEditor();
		}

		private void DeleteChords()
		{
			// Turns multi-select off, removes the events behind the selected items from the main
			// track, then clears the selection.
			editorContainer.PlatformEditorEngine.TrackView.MultiSelect = false;
			_song.Main.RemoveEvents(editorContainer.PlatformEditorEngine.TrackView.SelectedEventItems.Select(t => t.Event));
			editorContainer.PlatformEditorEngine.TrackView.SelectedEventItems = null;
		}

		private void ShowPasteMenu(PointF point)
		{
			// Stores the point for PasteChords and starts an action mode without checking for an
			// active one.
			_contextMode = ChordsContextMode.Paste;
			_pastePoint = point;

			(Activity as SongEditorActivity).StartSupportActionMode(this);
		}

		private void PasteChords()
		{
			// Only a non-empty result re-shows the song, redraws and opens the first pasted event
			// for editing; a null or empty result changes nothing.
			var result = editorContainer.PlatformEditorEngine.PasteChords(_pastePoint);
			if (result != null && result.Count > 0)
			{
				editorContainer.ShowSong(_song);
				editorContainer.PlatformEditorEngine.RedrawEditor();

				var eventItem = editorContainer.PlatformEditorEngine.FindItemViewByEvent(result[0]);
				editorContainer.PlatformEditorEngine.EditEventItemView(eventItem);
			}
		}

		/// <summary>
		/// External calls are ignored. An internal cancel sets _actionPerformed before finishing,
		/// so OnDestroyActionMode keeps the selection.
		/// </summary>
		private void ChordsCopyCancelled(bool externalCall)
		{
			if (!externalCall)
			{
				_actionPerformed = true;

				if (_actionMode != null)
				{
					_actionMode.Finish();
				}
			}
		}

		private void HandleFullscreenToggled(object sender, CEditorContainer.EditorTappedEventArgs e)
		{
			Workspace.RunCommand(new SwitchFullscreenCommand(e), Activity);
		}

		/// <summary>
		/// Showing shrinks the scroller by the toolbox height and hiding grows it back. For
		/// example, a 900 px scroller with a 200 px toolbox becomes 700, then 900 again.
		/// </summary>
		private void HandleToolboxShown(bool toggle)
		{
			editorContainer.Toolbox.NativeView.Visibility = toggle ? ViewStates.Visible : ViewStates.Gone;
			editorContainerScroller.Frame = new RectangleF(0, 0, PlatformHelper.ScreenWidth, 
				editorContainerScroller.Frame.Height + (editorContainer.Toolbox.Frame.Height * (toggle ? -1 : 1)));
		}

		/// <summary>
		/// Inflates the copy/delete or paste menu according to _contextMode, sets 20 dp icons and
		/// keeps the mode so it can be finished later.
		/// </summary>
		public bool OnCreateActionMode(ActionMode mode, IMenu menu)
		{
			if (_contextMode == ChordsContextMode.CopyDelete)
			{
				mode.MenuInflater.Inflate(Resource.Menu.CopyDeleteMenu, menu);
				using (var mniCopy = menu.FindItem(Resource.Id.copyChords))
				{
					mniCopy.SetIcon(Elements.Copy(ScreenHelper.DpToPx(20)));
				}

				using (var mniDelete = menu.FindItem(Resource.Id.deleteChords))
				{
					mniDelete.SetIcon(Elements.Clean(ScreenHelper.DpToPx(20)));
				}
			}
			else
			{
				mode.MenuInflater.Inflate(Resource.Menu.PasteMenu, menu);
				using (var mniPaste = menu.FindItem(Resource.Id.pasteChords))
				{
					mniPaste.SetIcon(Elements.Paste(ScreenHelper.DpToPx(20)));
				}
			}

			_actionMode = mode;
			return true;
		}

		public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			return false;
		}

		/// <summary>
		/// Copy, delete and paste each run, mark the mode as acted on and finish it, which leads to
		/// OnDestroyActionMode. Any other item returns false and leaves the mode open.
		/// </summary>
		public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.copyChords:
					CopyChords();
					break;
				case Resource.Id.deleteChords:
					DeleteChords();
					break;
				case Resource.Id.pasteChords:
					PasteChords();
					break;
				default:
					return false;
			}

			_actionPerformed = true;
			mode.Finish();

			return true;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
			// Dismissing without an action clears the selection. The flag is then reset, and the
			// mode is disposed and nulled so a fresh one can start.
			if (!_actionPerformed)
			{
				editorContainer.PlatformEditorEngine.ResetSelection(true);
			}
			_actionPerformed = false;

			if (_actionMode != null)
			{
				_actionMode.Dispose();
				_actionMode = null;
			}
		}

		/// <summary>
		/// On a disposing call, the fullscreen and layout handlers are removed, and the container,
		/// scroller, fingering panels and root view are disposed. The base class runs in either
		/// case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (editorContainer != null)
				{
					editorContainer.FullscreenToggled -= HandleFullscreenToggled;
					editorContainer.Dispose();
					editorContainer = null;
				}

				if (editorContainerScroller != null)
				{
					editorContainerScroller.OnLayoutTriggered -= HandleOnLayoutTriggered;
					editorContainerScroller.Dispose();
					editorContainerScroller = null;
				}

				if (guitarFingering != null)
				{
					guitarFingering.Dispose();
					guitarFingering = null;
				}

				if (pianoFingering != null)
				{
					pianoFingering.Dispose();
					pianoFingering = null;
				}

				if (View != null)
				{
					View.Dispose();
				}
			}

			base.Dispose(disposing);
		}
	}
}
