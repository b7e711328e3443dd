/*
 * Shows a popup dialog where the user edits a track's time signature and tempo and, when a song is
 * also passed in, the song's key root, scale and lyrics flag. PostOnCreate takes the Song and
 * Track from a shared object store under fixed keys and fills three spinners from fixed lists. It
 * then selects either the values read from those objects or, after a recreation, the positions
 * saved in the Bundle. OnSaveInstanceState stores the objects again along with the selected
 * positions, so the list order must not change between saving and restoring. Tapping the done
 * action writes the choices into _song and _track and returns a flag telling whether the key
 * changed.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.OS;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Support.V7.Widget;

using Zendelix.Sequencer;
using Zendelix.Graphics;
using Zendelix.Views;
using Zendelix.Helpers;
using Zendelix.Services;

using NumberPicker = Zendelix.Views.NumberPicker;

namespace Zendelix.Dialogs
{
    [Activity(Theme = "@style/PopupActivityTheme")]
    public class SignatureDialogActivity : BaseDialogBarActivity
    {
        /// <summary>
        /// Request code callers can pass when starting this dialog for a result.
        /// </summary>
        public const int sdRequestCode = 31;

        Spinner _signatureSpinner;

        Spinner _rootSpinner;

        Spinner _scaleSpinner;

        NumberPicker _tempoPicker;

        SwitchCompat _lyricsSwitch;

        /// <summary>
        /// A spinner's selected position indexes straight back into the matching list, and roots
        /// and scales are projected in order from Semitone.Values and CommonScales, so the same
        /// position also picks the source object.
        /// </summary>
        List<string> _signatures;
        List<string> _roots;
        List<string> _scales;

        /// <summary>
        /// _song may be null, in which case the key and lyrics controls are hidden and left alone
        /// on save; _track is used without a null check.
        /// </summary>
        Song _song;
        Track _track;

        protected override void PostOnCreate(Bundle savedInstanceState)
        {
            base.PostOnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.signature);
            Title = GetString(Resource.String.title_enterSignature);

            var scaleS = Resolve<ScaleService>();

            // Only these three signatures are offered; a track with any other signature shows
            // position 0 ("4/4") on open, and saving writes the chosen entry into the track.
            _signatures = new string[] { "4/4", "3/4", "6/8" }.ToList();

            // Position i in the root spinner is Semitone.Values[i], which OnOptionsItemSelected
            // relies on when saving.
            _roots = Semitone.Values.Select(s => s.NameShort).ToList();

            _scales = scaleS.CommonScales.Select(s => s.Name).ToList();

            // The objects come from a shared store under these keys, and OnSaveInstanceState puts
            // them back under the same keys so a recreated dialog can fetch them again.
            _song = this.GetObjectOnce<Song>("songForSignature");
            _track = this.GetObjectOnce<Track>("trackForSignature");

            LinearLayout keyLayout = FindViewById<LinearLayout>(Resource.Id.layout_key);
            TextView uiSignture = FindViewById<TextView>(Resource.Id.ui_signature);
            TextView uiRoot = FindViewById<TextView>(Resource.Id.ui_root);
            TextView uiScale = FindViewById<TextView>(Resource.Id.ui_scale);
            TextView uiTempo = FindViewById<TextView>(Resource.Id.ui_tempo);
            TextView uiKey = FindViewById<TextView>(Resource.Id.ui_key);

            uiSignture.Text = uiSignture.Text.ToUpper();
            uiTempo.Text = uiTempo.Text.ToUpper();
            uiKey.Text = uiKey.Text.ToUpper();
            uiRoot.Text = uiRoot.Text.ToUpper();
            uiScale.Text = uiScale.Text.ToUpper();


            // Matches the signature as text: Numerator 3 and Denumerator 4 give "3/4" and index 1,
            // while an unlisted 5/4 gives null and index 0.
            var currentKey = _signatures.FirstOrDefault(t => t == _track.Numerator.ToString() + "/" + _track.Denumerator.ToString());
            var index = currentKey == null ? 0 : _signatures.IndexOf(currentKey);
            _signatureSpinner = FindViewById<Spinner>(Resource.Id.signature_spinner);
            var signatureAdapter = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, _signatures.ToArray());
            signatureAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _signatureSpinner.Adapter = signatureAdapter;

            _rootSpinner = FindViewById<Spinner>(Resource.Id.root_spinner);
            var rootAdapter = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, _roots.ToArray());
            rootAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _rootSpinner.Adapter = rootAdapter;

            _scaleSpinner = FindViewById<Spinner>(Resource.Id.scale_spinner);
            var scaleAdapter = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, _scales.ToArray());
            scaleAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _scaleSpinner.Adapter = scaleAdapter;


            var rootIndex = 0;
            int scaleIndex = 0;

            if (_song != null)
            {
                // Position in Semitone.Values, which is also the order of the root spinner.
                rootIndex = Array.IndexOf(Semitone.Values, _song.KeyTone);

                if (_song.KeyTypeId != null)
                {
                    // A scale id that FindById does not resolve falls back to the first common
                    // scale.
                    var currentScale = scaleS.FindById(_song.KeyTypeId.Value);
                    scaleIndex = currentScale == null ? 0 : Array.IndexOf(scaleS.CommonScales, currentScale);
                }
            }
            _tempoPicker = FindViewById<NumberPicker>(Resource.Id.tempo_picker);
            // Tempo is limited to 30–300, and 120 is used when the track has no tempo.
            _tempoPicker.setMinValue(30);
            _tempoPicker.setMaxValue(300);

            _lyricsSwitch = FindViewById<SwitchCompat>(Resource.Id.lyrics_switch);

            // A null bundle means a fresh open, so selections come from the objects; otherwise the
            // user's unsaved picks are restored from the positions OnSaveInstanceState wrote.
            if (savedInstanceState == null)
            {

                _signatureSpinner.SetSelection(index);
                _rootSpinner.SetSelection(rootIndex);
                _scaleSpinner.SetSelection(scaleIndex);
                _tempoPicker.setValue(_track.Tempo ?? 120, true);
                if (_song != null)
                    _lyricsSwitch.Checked = _song.HasLyrics;
            }
            else
            {
                _signatureSpinner.SetSelection(savedInstanceState.GetInt("selectedSignature", 0));
                _rootSpinner.SetSelection(savedInstanceState.GetInt("selectedRoot", 0));
                _scaleSpinner.SetSelection(savedInstanceState.GetInt("selectedScale", 0));
                _tempoPicker.setValue(savedInstanceState.GetInt("selectedTempo", 120), true);

                // Lyrics default to on if the key is absent from the bundle.
                if (_song != null)
                    _lyricsSwitch.Checked = savedInstanceState.GetBoolean("showLyrics", true);
            }

            // Without a song there is no key to edit, so the key section and the root and scale
            // controls are hidden; saving likewise skips the song part.
            if (_song == null)
            {
                uiKey.Visibility = ViewStates.Gone;
                keyLayout.Visibility = ViewStates.Gone;

                uiRoot.Visibility = ViewStates.Gone;
                _rootSpinner.Visibility = ViewStates.Gone;
                uiScale.Visibility = ViewStates.Gone;
                _scaleSpinner.Visibility = ViewStates.Gone;

                uiRoot.Visibility = ViewStates.Gone;
                _rootSpinner.Visibility = ViewStates.Gone;
                uiScale.Visibility = ViewStates.Gone;
                _scaleSpinner.Visibility = ViewStates.Gone;
            }
        }

        #region Handlers
        private void SignatureSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {

        }
        private void ShowLyricsCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Stores the objects again under the keys PostOnCreate reads, plus each control's current
        /// value, so a recreated dialog shows the same state.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            SetOrReplaceObject("songForSignature", _song);
            SetOrReplaceObject("trackForSignature", _track);
            outState.PutInt("selectedSignature", _signatureSpinner.SelectedItemPosition);
            outState.PutInt("selectedRoot", _rootSpinner.SelectedItemPosition);
            outState.PutInt("selectedScale", _scaleSpinner.SelectedItemPosition);
            outState.PutInt("selectedTempo", _tempoPicker.getValue());
            outState.PutBoolean("showLyrics", _lyricsSwitch.Checked);
            base.OnSaveInstanceState(outState);
        }

        #region Menu
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.signature_menu, menu);
            // Sets the done icon, drawn at 20dp converted to pixels.
            menu.FindItem(Resource.Id.action_signature).SetIcon(Elements.Done(ScreenHelper.DpToPx(20f)));

            return base.OnCreateOptionsMenu(menu);
        }
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Hides the action_tracks item; the using block disposes only the managed menu item
            // wrapper.
            using (var menuDataItem = menu.FindItem(Resource.Id.action_tracks))
            {
                menuDataItem.SetVisible(false);
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_signature)
            {
                // Stays false when there is no song, so the caller hears of a change only when
                // root or scale differ.
                bool changed = false;
                if (_song != null)
                {
                    _song.HasLyrics = _lyricsSwitch.Checked;
                    var newRoot = Semitone.Values[_rootSpinner.SelectedItemPosition];
                    var scalePosition = _scaleSpinner.SelectedItemPosition;
                    // Position -1 means nothing is selected, so the current scale id is kept.
                    var newScaleId = scalePosition < 0 ? _song.KeyTypeId : Resolve<ScaleService>().CommonScales[scalePosition].Id;
                    // Worked out before the assignments so old and new values are compared; a
                    // change in the lyrics flag alone does not count.
                    changed = _song.KeyTone != newRoot || _song.KeyTypeId != newScaleId;
                    _song.KeyTone = newRoot;
                    _song.KeyTypeId = newScaleId;
                }
                _track.Tempo = _tempoPicker.getValue();
                // Splits the chosen text, e.g. "6/8" gives Numerator 6 and Denumerator 8.
                var signatureArr = _signatures[_signatureSpinner.SelectedItemPosition].Split('/');
                _track.Numerator = int.Parse(signatureArr[0]);
                _track.Denumerator = int.Parse(signatureArr[1]);

                using (var resultData = new Android.Content.Intent() { })
                {
                    // The caller reads relativeChanged to learn whether the song's key was
                    // altered.
                    resultData.PutExtra("relativeChanged", changed);
                    SetResult(Android.App.Result.Ok, resultData);
                }
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion

        /// <summary>
        /// Disposes the control wrappers and nulls the fields; each null check lets this run even
        /// if PostOnCreate never assigned that field.
        /// </summary>
        protected override void CleanActivity()
        {
            if (_signatureSpinner != null)
            {
                _signatureSpinner.Dispose();
                _signatureSpinner = null;
            }

            if (_rootSpinner != null)
            {
                _rootSpinner.Dispose();
                _rootSpinner = null;
            }

            if (_scaleSpinner != null)
            {
                _scaleSpinner.Dispose();
                _scaleSpinner = null;
            }

            if (_tempoPicker != null)
            {
                _tempoPicker.Dispose();
                _tempoPicker = null;
            }

            if (_lyricsSwitch != null)
            {
                _lyricsSwitch.Dispose();
                _lyricsSwitch = null;
            }

            base.CleanActivity();
        }

    }
}
