/*
 * Shows the app's settings dialog and writes each change straight into the Settings object
 * resolved from the container. PostOnCreate fills every spinner with labels built from supported
 * languages or enum members, selects the current value and then attaches a handler that maps the
 * chosen position back to a value and saves. The two seek bars update their setting and label on
 * every move but save only when the touch ends. CleanActivity compares buffer size and sample rate
 * against values captured at open to decide whether the player must be reinitialised, then
 * detaches handlers and disposes the views.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Zendelix.Engine.AndroidEx;
using Zendelix.Services;

namespace Zendelix.Dialogs
{
    [Activity(Theme = "@style/PopupActivityTheme")]
    public class SettingsActivity : BaseDialogBarActivity
    {
        Settings _settings;

        Spinner _language, _notation, _colorScheme, _relativeMode, _trackMode, _sampleRate, _scaleDegreeSystem;
        SeekBar _reverb, _bufferSize;
        TextView _reverbValue, _bufferSizeValue;

        /// <summary>
        /// Sample rate and buffer size as they were when the dialog opened; CleanActivity compares
        /// the current settings against these to decide whether Player.ReInit is needed.
        /// </summary>
        int _oldSamplesRate;
        int _oldBufferSize;

        protected override void PostOnCreate(Bundle savedInstanceState)
        {
            base.PostOnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.ui_dialog_settings);
            Title = GetString(Resource.String.dlgSettingsTitle);

            // All handlers below mutate this one instance, so its state at close is what
            // CleanActivity checks.
            _settings = Container.Instance.Resolve<Settings>();
            // Captured before any view exists, so these snapshots cannot be affected by the
            // handlers.
            _oldSamplesRate = _settings.SampleRate;
            _oldBufferSize = _settings.BufferSize;

            TextView tvLang = FindViewById<TextView>(Resource.Id.tvLang);
            TextView tvNot = FindViewById<TextView>(Resource.Id.tvNot);
            TextView tvColorScheme = FindViewById<TextView>(Resource.Id.tvColorScheme);
            TextView tvRelated = FindViewById<TextView>(Resource.Id.tvRelated);

            tvLang.Text = tvLang.Text.ToUpper();
            tvNot.Text = tvNot.Text.ToUpper();
            tvColorScheme.Text = tvColorScheme.Text.ToUpper();
            tvRelated.Text = tvRelated.Text.ToUpper();

            // Language
            var supportedLanguages = _settings.GetSupportedLanguages();
            // Each language code is put into the format_language_native pattern and the result is
            // looked up as a string by name; the labels keep the order of supportedLanguages,
            // which LanguageSelected relies on to turn a position back into a code.
            var languages = supportedLanguages.Select(l => GetString(string.Format(GetString(Resource.String.format_language_native), l))).ToArray();
            var idx = System.Array.IndexOf(supportedLanguages, _settings.Locale);
            // A locale not in the supported list falls back to the first entry instead of passing
            // -1 to SetSelection.
            if (idx < 0) idx = 0;
            _language = FindViewById<Spinner>(Resource.Id.spnLang);
            var adapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, languages);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _language.Adapter = adapter;
            // The initial selection is set before the handler is attached.
            _language.SetSelection(idx);
            _language.ItemSelected += LanguageSelected;

            // Notation
            var notationIndex = Array.IndexOf(Enum.GetValues(typeof (Notation)), _settings.Notation);
            if (notationIndex < 0) notationIndex = 0;
            // Each label is the string named "notation_" plus the lower-cased member name,
            // followed by an example produced for that member after parsing the name back to its
            // value.
            var notations = Enum.GetNames(typeof (Notation)).Select(e => GetString("notation_" + e.ToLower()) + ": " + NoteService.PrepareNotationExample((Notation) Enum.Parse(typeof (Notation), e))).ToArray();
            _notation = FindViewById<Spinner>(Resource.Id.spnNot);
            var notationAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, notations);
            notationAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _notation.Adapter = notationAdapter;
            _notation.SetSelection(notationIndex);
            _notation.ItemSelected += NotationLanguageSelected;

            // Color Scheme
            var colorSchemeIndex = Array.IndexOf(Enum.GetValues(typeof (ChordEditorScheme)), _settings.ChordEditorScheme);
            var colorSchemes = Enum.GetNames(typeof (ChordEditorScheme)).Select(s => GetString("scheme_" + s.ToLower())).ToArray();
            if(colorSchemeIndex < 0) colorSchemeIndex = 0;
            _colorScheme = FindViewById<Spinner>(Resource.Id.spnColorScheme);
            var colorSchemeAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, colorSchemes);
            colorSchemeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _colorScheme.Adapter = colorSchemeAdapter;
            _colorScheme.SetSelection(colorSchemeIndex);
            _colorScheme.ItemSelected += ColorSchemeSelected;

            // Scale Degree System
            var scaleSystemIndex = Array.IndexOf(Enum.GetValues(typeof (ScaleDegreeNotation)), _settings.ScaleDegreeNotation);
            var scaleSystems = Enum.GetNames(typeof(ScaleDegreeNotation)).Select(s => GetString("scale_degree_system_" + s.ToLower())).ToArray();
            if (scaleSystemIndex < 0) scaleSystemIndex = 0;
            _scaleDegreeSystem = FindViewById<Spinner>(Resource.Id.spnScaleSystem);
            var scaleDegreeAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, scaleSystems);
            scaleDegreeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _scaleDegreeSystem.Adapter = scaleDegreeAdapter;
            _scaleDegreeSystem.SetSelection(scaleSystemIndex);
            _scaleDegreeSystem.ItemSelected += ScaleDegreeSystemSelected;

            // RelatedChordsMode
            var relativeModeIndex = Array.IndexOf(Enum.GetValues(typeof (RelatedChordsMode)), _settings.RelatedChordsMode);
            var relativeModes = Enum.GetNames(typeof(RelatedChordsMode)).Select(r => GetString("related_" + r.ToLower())).ToArray();
            if (relativeModeIndex < 0) relativeModeIndex = 0;
            _relativeMode = FindViewById<Spinner>(Resource.Id.spnRelated);
            var relativeModeAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, relativeModes);
            relativeModeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _relativeMode.Adapter = relativeModeAdapter;
            _relativeMode.SetSelection(relativeModeIndex);
            _relativeMode.ItemSelected += RelativeModeSelected;

            // TrackPreviewMode
            var trackModeIndex = Array.IndexOf(Enum.GetValues(typeof (TrackPreviewMode)), _settings.TrackPreviewMode);
            var trackModes = Enum.GetNames(typeof(TrackPreviewMode)).Select(r => GetString("track_preview_" + r.ToLower())).ToArray();
            if (trackModeIndex < 0) trackModeIndex = 0;
            _trackMode = FindViewById<Spinner>(Resource.Id.spnTrackPreview);
            var trackModesAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, trackModes);
            trackModesAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _trackMode.Adapter = trackModesAdapter;
            _trackMode.SetSelection(trackModeIndex);
            _trackMode.ItemSelected += TrackPreviewModeSelected;

            // Sample rate
            var sampleRateIdx = Array.IndexOf(Enum.GetValues(typeof(SampleRate)), (SampleRate)_settings.SampleRate);
            // Labels show the member's numeric value and the "hz" string, e.g. a member worth
            // 22050 becomes "22050 " followed by that string.
            var sampleRates = Enum.GetValues(typeof (SampleRate)).Cast<int>().Select(r => String.Format("{0} {1}", r.ToString(), GetString("hz"))).ToArray();
            if(sampleRateIdx < 0) sampleRateIdx = 0;
            _sampleRate = FindViewById<Spinner>(Resource.Id.spnSampleRate);
            var sampleRatesAdapter = new ArrayAdapter<string>(this, Resource.Layout.item_spinner, sampleRates);
            sampleRatesAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _sampleRate.Adapter = sampleRatesAdapter;
            _sampleRate.SetSelection(sampleRateIdx);
            _sampleRate.ItemSelected += SampleRateSelected;

            // Reverb
            _reverbValue = FindViewById<TextView>(Resource.Id.tvReverbValue);
            _reverbValue.Text = _settings.ReverbLevel.ToString();
            _reverb = FindViewById<SeekBar>(Resource.Id.sbReverb);
            // http://stackoverflow.com/questions/3428690/removing-extra-padding-above-and-below-a-seekbar
            _reverb.SetPadding(0, 0, 0, 0);
            // Relative padding is only cleared when the compatibility check allows it; plain
            // padding is cleared on every version.
            if (Compatibility.IsJellyBeanMr1AndGreater) _reverb.SetPaddingRelative(0, 0, 0, 0);
            _reverb.ThumbOffset = 0;
            _reverb.Progress = _settings.ReverbLevel;
            _reverb.ProgressChanged += ReverbLevelChanged;
            _reverb.StopTrackingTouch += ReverbLevelStopTrackingTouch;

            // Buffer size
            _bufferSizeValue = FindViewById<TextView>(Resource.Id.tvBufferSize);
            _bufferSizeValue.Text = _settings.BufferSize.ToString();
            _bufferSize = FindViewById<SeekBar>(Resource.Id.sbBufferSize);
            // http://stackoverflow.com/questions/3428690/removing-extra-padding-above-and-below-a-seekbar
            _bufferSize.SetPadding(0,0,0,0);
            if (Compatibility.IsJellyBeanMr1AndGreater) _bufferSize.SetPaddingRelative(0, 0, 0, 0);
            _bufferSize.ThumbOffset = 0;
            // Progress is set before ProgressChanged is subscribed, so this initial value does not
            // pass through BufferSizeChanged.
            SetBufferSize(_settings.BufferSize);
            _bufferSize.ProgressChanged += BufferSizeChanged;
            _bufferSize.StopTrackingTouch += BufferSizeStopTrackingTouch;

            //version
            FindViewById<TextView>(Resource.Id.tvVersion).Text = Workspace.AppVersion;
        }

        /// <summary>
        /// Converts a buffer size to seek bar progress by subtracting 32, so progress 0 means 32;
        /// e.g. 256 becomes 224.
        /// </summary>
        void SetBufferSize(int size)
        {
            _bufferSize.Progress = size - 32;
        }

        /// <summary>
        /// Adds 32 back and rounds down to a multiple of 32 with integer division: progress 224
        /// gives 256 exactly, progress 100 gives 132, then 4, then 128. The smallest result is 32.
        /// </summary>
        int GetBufferSize()
        {
            return ((_bufferSize.Progress + 32) / 32) * 32;
        }

        private void LanguageSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // For an ArrayAdapter the item id equals the position, so it indexes the
            // supported-language list built in the same order as the labels.
            _settings.Locale = _settings.GetSupportedLanguages()[(int) _language.SelectedItemId];
            _settings.Save();
        }

        private void NotationLanguageSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The position indexes Enum.GetValues, matching the order the labels were built in.
            _settings.Notation = (Notation) Enum.GetValues(typeof (Notation)).GetValue((int) _notation.SelectedItemId);
            _settings.Save();
        }

        private void ColorSchemeSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _settings.ChordEditorScheme = (ChordEditorScheme) Enum.GetValues(typeof (ChordEditorScheme)).GetValue((int)_colorScheme.SelectedItemId);
            _settings.Save();
        }

        private void ScaleDegreeSystemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _settings.ScaleDegreeNotation = (ScaleDegreeNotation) Enum.GetValues(typeof (ScaleDegreeNotation)).GetValue((int)_scaleDegreeSystem.SelectedItemId);
            _settings.Save();
        }

        private void RelativeModeSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _settings.RelatedChordsMode = (RelatedChordsMode)Enum.GetValues(typeof(RelatedChordsMode)).GetValue((int)_relativeMode.SelectedItemId);
            _settings.Save();
        }

        private void TrackPreviewModeSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _settings.TrackPreviewMode = (TrackPreviewMode)Enum.GetValues(typeof(TrackPreviewMode)).GetValue((int)_trackMode.SelectedItemId);
            _settings.Save();
        }

        private void SampleRateSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The enum member is stored as its int value, the form PostOnCreate casts back to
            // SampleRate.
            _settings.SampleRate = (int)Enum.GetValues(typeof(SampleRate)).GetValue((int)_sampleRate.SelectedItemId);
            _settings.Save();
        }

        /// <summary>
        /// Fires on every progress change; the label and setting follow the bar, while saving waits
        /// for ReverbLevelStopTrackingTouch.
        /// </summary>
        private void ReverbLevelChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            _reverbValue.Text = _reverb.Progress.ToString();
            _settings.ReverbLevel = _reverb.Progress;
        }

        /// <summary>
        /// The setting receives the rounded size from GetBufferSize, not the raw progress, so it
        /// stays a multiple of 32.
        /// </summary>
        private void BufferSizeChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            var size = GetBufferSize();
            _bufferSizeValue.Text = size.ToString();
            _settings.BufferSize = size;
        }

        /// <summary>
        /// Persists the reverb level once, when the user lifts the finger, instead of on every step
        /// of the drag.
        /// </summary>
        private void ReverbLevelStopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            _settings.Save();
        }

        /// <summary>
        /// Persists the buffer size once the drag ends, like the reverb bar.
        /// </summary>
        private void BufferSizeStopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            _settings.Save();
        }

        /// <summary>
        /// Runs the player check first, while the settings still hold the dialog's final values,
        /// then tears down views; base cleanup is called last.
        /// </summary>
        protected override void CleanActivity()
        {
            // E.g. opened with buffer size 256 and closed at 512 triggers ReInit; changing only
            // reverb or a spinner other than sample rate does not.
            if (_oldBufferSize != _settings.BufferSize || _oldSamplesRate != _settings.SampleRate)
            {
                Player.ReInit();
            }

            // Each view is null-checked, detached from its handlers, disposed and cleared, so a
            // second call skips views already released.
            if (_language != null)
            {
                // Removing the handler before Dispose keeps the wrapper from holding references
                // back to this activity.
                _language.ItemSelected -= LanguageSelected;
                _language.Dispose();
                _language = null;
            }

            if (_notation != null)
            {
                _notation.ItemSelected -= NotationLanguageSelected;
                _notation.Dispose();
                _notation = null;
            }

            if (_colorScheme != null)
            {
                _colorScheme.ItemSelected -= ColorSchemeSelected;
                _colorScheme.Dispose();
                _colorScheme = null;
            }

            if (_scaleDegreeSystem != null)
            {
                _scaleDegreeSystem.ItemSelected -= ScaleDegreeSystemSelected;
                _scaleDegreeSystem.Dispose();
                _scaleDegreeSystem = null;
            }

            if (_relativeMode != null)
            {
                _relativeMode.ItemSelected -= RelativeModeSelected;
                _relativeMode.Dispose();
                _relativeMode = null;
            }

            if (_trackMode != null)
            {
                _trackMode.ItemSelected -= TrackPreviewModeSelected;
                _trackMode.Dispose();
                _trackMode = null;
            }

            // This label has no handlers, so it is only disposed.
            if (_reverbValue != null)
            {
                _reverbValue.Dispose();
                _reverbValue = null;
            }

            if (_reverb != null)
            {
                // Both seek bar events are detached before disposal because two handlers were
                // attached in PostOnCreate.
                _reverb.ProgressChanged -= ReverbLevelChanged;
                _reverb.StopTrackingTouch -= ReverbLevelStopTrackingTouch;
                _reverb.Dispose();
                _reverb = null;
            }

            if (_bufferSize != null)
            {
                _bufferSize.ProgressChanged -= BufferSizeChanged;
                _bufferSize.StopTrackingTouch -= BufferSizeStopTrackingTouch;
                _bufferSize.Dispose();
                _bufferSize = null;
            }

            base.CleanActivity();
        }

    }
}
