/*
 * Builds the drum track editor on top of the shared track editor base. When the view exists, it
 * creates a drums container and places that container's ruler, left list and signature layer
 * around the scrolling content as fixed edges of the shared scroller. In solo mode it also adds
 * the chord strip and section name along the bottom. A piano-roll fragment is created on the first
 * toggle, added to the activity's fragment container, and after that only shown or hidden. In solo
 * mode the menu's upper-left button opens solo settings, passing the song through the navigation
 * repository under a fresh key.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Zendelix.Activities;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Views.PianoRoll;

namespace Zendelix.Fragments
{
  public class DrumsEditorFragment : TrackEditorBaseFragment
  {
    public DrumsEditorFragment ()
    {
    }

    public DrumsEditorFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
    {
    }

    /// <summary>
    /// The `as` cast gives null if the base field holds some other container, and also before
    /// OnViewCreated assigns it.
    /// </summary>
    internal Views.DrumsContainer EditorContainer
    {
      get
      {
        return _editorContainer as Views.DrumsContainer;
      }
    }

    public override void OnCreate (Bundle savedInstanceState)
    {
      base.OnCreate (savedInstanceState);
    }

    public override void OnViewCreated (View view, Bundle savedInstanceState)
    {
      base.OnViewCreated (view, savedInstanceState);

      // Tapping add instrument opens the drumset picker as a form that expects a result, using
      // request code 9005.
      _editorContainer = new Views.DrumsContainer (_editorContainerScroller, EditorActivity.UIMode, Activity)
      {
        AddInstrumentTapped = () =>
        {
          var intent = new Android.Content.Intent(Context, typeof(SelectDrumsetActivity));
          Workspace.FormPresenter.ShowFormForResult(intent, 9005);
        }
      };

      // These margins keep the scrolling content clear of the fixed left list and top ruler. Solo
      // mode also reserves one event height at the bottom for the chord strip.
      _editorContainerScroller.LeftMargin = (int)_editorContainer.VerticalListWidth;
      _editorContainerScroller.TopMargin = (int)_editorContainer.RullerHeight;

      if (EditorActivity.UIMode == EditorUIMode.Solo)
      {
        _editorContainerScroller.BottomMargin = (int)EditorEngine.EventHeight;
      }

      // The ruler, and in solo mode the chord strip, is told which scroller it sits in before the
      // scroller takes it as an edge container.
      _editorContainer.Ruller.NativeView.ParentScrollView = _editorContainerScroller;
      _editorContainerScroller.TopContainer = _editorContainer.Ruller.NativeView;

      if (EditorActivity.UIMode == EditorUIMode.Solo)
      {
        EditorContainer.SoloChords.NativeView.ParentScrollView = _editorContainerScroller;
        _editorContainerScroller.BottomContainer = EditorContainer.SoloChords.NativeView;
        _editorContainerScroller.LeftBottomContainer = _editorContainer.SongSectionName.NativeView;
      }

      _editorContainerScroller.LeftContainer = _editorContainer.VerticalList.NativeView;
      _editorContainerScroller.LeftTopContainer = _editorContainer.SignatureLayer.NativeView;
      _editorContainerScroller.ContentContainer = _editorContainer.NativeView;

      // Pinch gestures on the scroller go straight to the main list.
      _editorContainerScroller.OnPinched += (recognizerState, recognizerScale, spanX, spanY) =>
      {
        _editorContainer.MainListBase.OnPinched(recognizerState, recognizerScale, spanX, spanY);
      };

      // Signature taps are handled only when editing is enabled.
      if (EditorActivity.EditEnabled)
      {
        EditorContainer.SignatureTapped += HandleSignatureTapped;
      }

      if (EditorActivity.UIMode == EditorUIMode.Solo)
      {
        EditorActivity.EditorMenu.LeftUpPressed = ShowSoloSettings;
      }

      // With no section, the menu gets no track and the container shows nothing.
      if (EditorActivity.Section != null)
      {
        EditorActivity.EditorMenu.SetTrack(EditorActivity.Track, EditorActivity.Section);
        EditorContainer.ShowSection(EditorActivity.Track, EditorActivity.Section);
        EditorActivity.EditorMenu.SetRightButtonTitle(GetString("section_" + EditorActivity.Section.Type.ToString()));
      }

      // The markers are created first and then synced to the current position. The chords marker
      // can be null, so it is synced only when present.
      EditorContainer.InitPlayingPosition();
      EditorContainer.PlayingPosition.SyncCurrPosition();
      EditorContainer.PlayingPositionRuller.SyncCurrPosition();
      EditorContainer.PlayingPositionChords?.SyncCurrPosition();

      _editorContainer.Appeared(true);

      // The change flag is set before edit mode is switched on.
      if (EditorActivity.StartWithEditMode)
      {
        EditorActivity.WasChanged = true;
        EditorContainer.SwitchEditMode ();
      }
    }

    // == Piano ==

    PianoRollFragment _pianoRollFragment;

    public PianoRollFragment PianoViewRoll
    {
      get { return _pianoRollFragment; }
    }

    bool _pianoMode;

    /// <summary>
    /// Setting true shows the piano roll and, on landscape non-phone devices, hides the editor
    /// menu. Setting false reverses both. The fragment must already exist, which SwitchPianoRoll
    /// ensures by calling InitPianoRoll.
    /// </summary>
    public bool IsPianoRollVisible
    {
      get { return _pianoMode; }
      set
      {
        _pianoMode = value;

        if (value)
        {
          if (PlatformHelper.IsLandscape && !PlatformHelper.IsPhone)
          {
            EditorActivity.EditorMenu.SwitchMenuVisibility(false);
          }

          Activity.SupportFragmentManager.BeginTransaction().Show(_pianoRollFragment).Commit();
        }
        else
        {
          if (PlatformHelper.IsLandscape && !PlatformHelper.IsPhone)
          {
            EditorActivity.EditorMenu.SwitchMenuVisibility(true);
          }
            
          Activity.SupportFragmentManager.BeginTransaction().Hide(_pianoRollFragment).Commit();
        }

        // The container's secondary playing positions follow the same flag.
        _editorContainer.SwitchSecondaryPlayingPositionsVisibility(value);
      }
    }

    /// <summary>
    /// The fragment is created and added only once; later calls do nothing. It starts bound to the
    /// activity's current track and section.
    /// </summary>
    void InitPianoRoll ()
    {
      if (_pianoRollFragment == null)
      {
        _pianoRollFragment = new PianoRollFragment(EditorActivity.Track,
                                                        EditorActivity.Section);

        Activity.SupportFragmentManager.BeginTransaction().Add(Resource.Id.fragmentContainer, _pianoRollFragment).Commit();
      }
    }

    /// <summary>
    /// Does nothing until InitPianoRoll has created the fragment.
    /// </summary>
    public void BindPianoRoll (Track track, Section section)
    {
      if (_pianoRollFragment != null)
      {
        _pianoRollFragment.Track = track;
        _pianoRollFragment.Section = section;
      }
    }

    /// <summary>
    /// _pianoMode starts false, so the first call creates the fragment and shows it.
    /// </summary>
    public void SwitchPianoRoll ()
    {
      InitPianoRoll ();
      IsPianoRollVisible = !IsPianoRollVisible;
    }

    /// <summary>
    /// A fresh GUID keys both repository entries and goes to the activity as an extra. The preset
    /// entry is reset to null, and the result comes back with request code 17.
    /// </summary>
    void ShowSoloSettings()
    {
      var tempGuid = System.Guid.NewGuid().ToString();
      NavigationRepository.SetOrReplaceObject("songForSoloSettings", EditorActivity.ParentSong, tempGuid);
      NavigationRepository.SetOrReplaceObject("tempSoloPreset", null, tempGuid);
      var solo = new Android.Content.Intent(Activity, typeof(SoloSettingsActivity));
      solo.PutExtra("activityGuid", tempGuid);
      Activity.StartActivityForResult(solo, 17);
    }
  }
}
