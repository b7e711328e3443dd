/*
 * Shows every known fingering of one guitar chord in a grid and lets the user pick one. The chord
 * arrives as a stored object, and its name is drawn as a styled title in the action bar. Its
 * fingerings are fetched from GuitarChordsService by chord formula. A tap saves the chosen
 * fingering as that formula's default, highlights it, returns Result.Ok with the caller's
 * fingering index and closes. On state save the chord is stored again under the key it was read
 * from, so a recreated activity finds it.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Java.Lang;
using Zendelix.Adapters;
using Zendelix.Engine.Services;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using static Zendelix.Services.GuitarChordsService;
using Zendelix.Views;
using ActionBar = Android.Support.V7.App.ActionBar;

namespace Zendelix.Dialogs
{
    [Activity(Label = "Sections", Theme = "@style/PopupActivityTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class GuitarFingeringsActivity : BaseDialogBarActivity
    {
        public const int gfRequestCode = 19;

        private GridView _fingeringsGrid;

        private EventChord _chord;
        private int _idx;

        protected override void PostOnCreate(Bundle savedInstanceState)
        {
            base.PostOnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.guitar_fingerings_dialog);
            SupportActionBar.SetDisplayShowCustomEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            // This index is sent back unchanged in the result, and it is -1 when the caller sent
            // none.
            _idx = Intent.GetIntExtra("curr_chord_fingering_idx", -1);
            _chord = GetObjectOnce<EventChord>("event_chord");
            var view = LayoutInflater.From(this).Inflate(Resource.Layout.event_editor_action_bar_title, null);
            // The full chord text is split at '|' into a main part and a suffix. For example
            // "C|maj7" gives "C" and "maj7", while text without '|' gives an empty suffix.
            var chordText = StringHelper.GetChordFullText(_chord).Split('|');
            using (var text = TextHelper.GetAttributedChordString(chordText[0], chordText.Length > 1 ? chordText[1] : string.Empty, AndroidEditorEngine.sfKerning))
            {
                view.FindViewById<TextView>(Resource.Id.titleTextView).SetText(text, TextView.BufferType.Spannable);
            }
            SupportActionBar.SetCustomView(view, new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            
            // ToList fixes the fingerings in one list, whose positions are the indices later
            // passed to SetDefaultChord.
            var fingeringsList = Resolve<GuitarChordsService>().GetAllChordFingerings(_chord.Formula).ToList();

            _fingeringsGrid = FindViewById<GridView>(Resource.Id.chords_fingerings);
            _fingeringsGrid.Adapter = new GuitarFingeringsAdapter(this, _chord, fingeringsList);
            _fingeringsGrid.ItemClick += FingeringsClick;
        }

        private void FingeringsClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The tapped position becomes the default fingering for this formula. The result
            // intent carries _idx, not this position.
            Resolve<GuitarChordsService>().SetDefaultChord(_chord.Formula, e.Position);
            SetActiveItem(e.Position);
            
            using (var intent = new Intent())
            {
                intent.PutExtra("chord_fingering_idx", _idx);
                SetResult(Result.Ok, intent);
            }
            
            Finish();
        }

        /// <summary>
        /// SelectedIdx is set on the adapter as well as on the views, since the loop below only
        /// reaches views currently attached to the grid.
        /// </summary>
        private void SetActiveItem(int idx)
        {
            ((GuitarFingeringsAdapter) _fingeringsGrid.Adapter).SelectedIdx = idx;
            
            for (int i = 0; i < _fingeringsGrid.ChildCount; i++)
            {
                var view = _fingeringsGrid.GetChildAt(i);
                if (view != null)
                {
                    var wrapper = view.Tag as GuitarFingeringsAdapterWrapper;
                    if (wrapper != null)
                    {
                        // The IsSelected flag on each row wrapper means only rows whose state
                        // changes get a new background. For idx 2, row 2 takes the activated
                        // colour and any row previously marked selected goes back to the border
                        // drawable.
                        if (wrapper.Position == idx && !wrapper.IsSelected)
                        {
                            view.SetBackgroundColor(Resources.GetColor(Resource.Color.activated_background));
                            wrapper.IsSelected = true;
                        }
                        else if (wrapper.Position != idx && wrapper.IsSelected)
                        {
                            view.SetBackgroundSafe(Resources.GetDrawable(Resource.Drawable.layout_border));
                            wrapper.IsSelected = false;
                        }
                    }
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            SetOrReplaceObject("event_chord", _chord, true);
        }

        protected override void CleanActivity()
        {
            if (_fingeringsGrid != null)
            {
                if (_fingeringsGrid.Adapter != null)
                {
                    _fingeringsGrid.Adapter.Dispose();
                    _fingeringsGrid.Adapter = null;    
                }
                
                _fingeringsGrid.Dispose();
                _fingeringsGrid = null;
            }

            base.CleanActivity();
        }
    }
}
