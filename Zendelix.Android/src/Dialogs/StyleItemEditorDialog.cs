/*
 * Edits one style-grid event in a dialog, covering behavior, bass flag, note index, octave, bar
 * and velocity; each is written straight back into the Event as the user changes it. The owning
 * StylesGrid is held weakly. Picker changes refresh its editor container's left panel and layout,
 * a behavior change reloads the current grid item, and remove deletes the event from the grid's
 * section and closes the dialog. Event and Notes must both be set before the dialog is shown,
 * because building the form reads the event's note and octave and labels the index picker from
 * Notes. Subscribers to BassChanged learn when the bass switch flips.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Zendelix.Sequencer;
using Zendelix.Views;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Zendelix.Helpers;
using System.Collections.Generic;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using NumberPicker = Zendelix.Views.NumberPicker;

namespace Zendelix.Dialogs
{
    public class StyleItemEditorDialog : DialogFragment, NumberPicker.ValueChangeListener
    {
        public delegate void BassChangedHandler(bool val);
        /// <summary>
        /// Raised with the new switch state whenever the bass switch changes; it may be left unset.
        /// </summary>
        public BassChangedHandler BassChanged;

        private WeakReference wParent;
        private Event _event;
        /// <summary>
        /// Labels for the index picker; indexes past the end of this array are shown as numbers
        /// instead.
        /// </summary>
        private string[] _notes;
        private SwitchCompat _bassSwitch;
        private NumberPicker _indexPicker;
        private NumberPicker _barsPicker;
        private NumberPicker _octavesPicker;
        private RelativeLayout _indexLayout;
        private SeekBar _velocitySeeker;
        private TextView _velocityText;
        private Button _removeButton;
        private Spinner _behaviorSpinner;
        private string[] _behaviors;

        internal StylesGrid Parent
        {
            get { return this.wParent == null ? null : this.wParent.Target as StylesGrid; }
        }

        public Event Event
        {
            get { return _event; }
            set
            {
                _event = value;
            }
        }

        public string[] Notes
        {
            get
            {
                return _notes;
            }

            set
            {
                _notes = value;
            }
        }

        private void OnBassChanged(bool val)
        {
            this.BassChanged?.Invoke(val);
        }

        internal StyleItemEditorDialog(StylesGrid parent)
        {
            this.wParent = new WeakReference(parent);
        }

        /// <summary>
        /// Used when the system recreates the fragment. Parent is then null, and OnCreate dismisses
        /// the dialog.
        /// </summary>
        public StyleItemEditorDialog()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A dialog recreated by the system has no grid or event to edit, so it closes itself.
            if (this.Parent == null || _event == null)
            {
                // ShowsDialog is cleared so the fragment does not show a dialog. OnCreateDialog
                // therefore does not test Parent or _event itself and dereferences them directly.
                this.ShowsDialog = false;
                this.DismissAllowingStateLoss();
            }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity);

            View view = Activity.LayoutInflater.Inflate(Resource.Layout.style_item, null);

            _behaviors = NoteBehaviorHelper.GetBehaviorNames();

            _behaviorSpinner = view.FindViewById<Spinner>(Resource.Id.behaviors_spinner);
            ArrayAdapter<string> behaviorsAdapter = new ArrayAdapter<string>(_behaviorSpinner.Context, Resource.Layout.behavior_sitem, _behaviors);
            behaviorsAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _behaviorSpinner.Adapter = behaviorsAdapter;
            // The spinner position is later used as an index into GetBehaviors, so
            // GetBehaviorNames must list behaviors in the same order.
            _behaviorSpinner.SetSelection(NoteBehaviorHelper.GetBehaviorIndex(_event.Behavior));
            _behaviorSpinner.ItemSelected += BehaviorSelected;

            this._bassSwitch = view.FindViewById<SwitchCompat>(Resource.Id.bass_switch);
            this._bassSwitch.Checked = _event.Bass.GetValueOrDefault();
            this._bassSwitch.CheckedChange += BassCheckedChange;

            _indexLayout = view.FindViewById<RelativeLayout>(Resource.Id.index_layout);
            // With bass on, the note index row starts hidden; BassCheckedChange toggles it
            // afterwards.
            if (this._bassSwitch.Checked)
                this._indexLayout.Visibility = ViewStates.Gone;

            _indexPicker = view.FindViewById<NumberPicker>(Resource.Id.index_picker);
            this._indexPicker.setMinValue(0);
            this._indexPicker.setMaxValue(32);
            // Note is used directly as the picker index, from 0 to 32, and must have a value; its
            // label comes from GetValueText.
            this._indexPicker.setValue(_event.Note.Value, true);
            this._indexPicker.setText(GetValueText(_indexPicker.getValue()));
            _indexPicker.setOnValueChangeListener(this);

            _octavesPicker = view.FindViewById<NumberPicker>(Resource.Id.octave_picker);
            _octavesPicker.setMinValue(1);
            _octavesPicker.setMaxValue(7);
            // The picker shows Octave - 1, so octave 4 appears as 3 and the range 1 to 7 covers
            // octaves 2 to 8. onNumberPickerValueChange adds the 1 back.
            _octavesPicker.setValue(_event.Octave.Value - 1, true);
            _octavesPicker.setOnValueChangeListener(this);

            _barsPicker = view.FindViewById<NumberPicker>(Resource.Id.bar_picker);
            _barsPicker.setMinValue(1);
            _barsPicker.setMaxValue(this.Parent.Section.Bars);
            // A 1-based picker over a 0-based Event.Bar, running up to the section's bar count.
            _barsPicker.setValue(_event.Bar + 1, true);
            _barsPicker.setOnValueChangeListener(this);

            _velocitySeeker = view.FindViewById<SeekBar>(Resource.Id.velocity_seeker);
            _velocitySeeker.Progress = _event.Velocity;
            _velocitySeeker.ProgressChanged += VelocityProgressChanged;

            _velocitySeeker.SetPadding(0, 0, 0, 0);
            _velocitySeeker.SetPaddingRelative(0, 0, 0, 0);
            _velocitySeeker.ThumbOffset = 0;

            _velocityText = view.FindViewById<TextView>(Resource.Id.velocity_value);
            _velocityText.Text = _event.Velocity.ToString();

            _removeButton = view.FindViewById<Button>(Resource.Id.remove_button);
            _removeButton.Text = _removeButton.Text.ToUpper();
            _removeButton.Click += RemoveClick;

            builder.SetView(view);

            return builder.Create();
        }

        private void BehaviorSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            BehaviorType type = NoteBehaviorHelper.GetBehaviors()[this._behaviorSpinner.SelectedItemPosition].BehaviorType;
            // Comparing first means a selection that repeats the stored behavior, such as the
            // spinner's initial one, does not reload the grid item.
            if (_event.Behavior.GetValueOrDefault() != type)
            {
                _event.Behavior = type;
                this.Parent.ReloadCurrGridItem();
            }
        }

        private void BassCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Bass is stored as true or null, never false. Turning it on hides the index row, and
            // in either case the index picker is reset to 0 before subscribers are told.
            _event.Bass = e.IsChecked ? true : (bool?)null;
            this._indexLayout.Visibility = e.IsChecked ? ViewStates.Gone : ViewStates.Visible;
            _indexPicker.setValue(0, true);

            this.OnBassChanged(e.IsChecked);
        }

        private string GetValueText(int val)
        {
            // With 12 names, index 3 shows the trimmed fourth name, and index 12 shows "13".
            return val >= _notes.Length ? (val + 1).ToString() : _notes[val].Trim();
        }

        private int GetEventNote()
        {
            return (_event.Note.HasValue ? _event.Note.Value : 36) % 12;
        }

        private void RemoveClick(object sender, EventArgs e)
        {
            this.Parent.Section.RemoveEvent(_event);
            this.Dismiss();
        }

        private void VelocityProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            // A progress of 0 is stored as velocity 1, and the label shows the stored value.
            _event.Velocity = (e.Progress > 0) ? e.Progress : 1;
            _velocityText.Text = _event.Velocity.ToString();
        }

        public void onNumberPickerValueChange(NumberPicker picker, int value)
        {
            if (picker.Id == Resource.Id.index_picker)
            {
                // The picked index is stored as the note itself, and the picker text is relabelled
                // from Notes to match it.
                _event.Note = value;
                picker.setText(GetValueText(value));
                Parent.EditorContainer.RefreshLeftPanel();
            }
            else if (picker.Id == Resource.Id.octave_picker)
            {
                _event.Octave = value + 1;
            }
            else if (picker.Id == Resource.Id.bar_picker)
            {
                _event.Bar = value - 1;
            }

            // Every picker change, whichever picker sent it, refreshes the editor container's left
            // panel and then its layout, rather than reloading a grid item as a behavior change
            // does.
            this.Parent.EditorContainer.RefreshLeftPanel();
            this.Parent.EditorContainer.RefreshContainerLayout(false);
        }

        /// <summary>
        /// Detaches every handler added in OnCreateDialog and disposes the views. The null checks
        /// cover the case where OnCreate dismissed the dialog before any view was built.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._behaviorSpinner != null)
                {
                    _behaviorSpinner.ItemSelected -= BehaviorSelected;
                    _behaviorSpinner.Adapter.Dispose();
                    _behaviorSpinner.Dispose();
                    _behaviorSpinner = null;
                }
                if (this._indexPicker != null)
                {
                    _indexPicker.removeOnValueChangeListener();
                    _indexPicker.Dispose();
                    _indexPicker = null;
                }
                if (this._octavesPicker != null)
                {
                    _octavesPicker.removeOnValueChangeListener();
                    _octavesPicker.Dispose();
                    _octavesPicker = null;
                }
                if (this._barsPicker != null)
                {
                    _barsPicker.removeOnValueChangeListener();
                    _barsPicker.Dispose();
                    _barsPicker = null;
                }
                if (this._velocitySeeker != null)
                {
                    _velocitySeeker.ProgressChanged -= VelocityProgressChanged;
                    _velocitySeeker.Dispose();
                    _velocitySeeker = null;
                }
                if (this._velocityText != null)
                {
                    _velocityText.Dispose();
                    _velocityText = null;
                }
                if (this._removeButton != null)
                {
                    _removeButton.Dispose();
                    _removeButton = null;
                }
                if (this._bassSwitch != null)
                {
                    _bassSwitch.CheckedChange -= BassCheckedChange;
                    _bassSwitch.Dispose();
                    _bassSwitch = null;
                }
                if (this._indexLayout != null)
                {
                    _indexLayout.Dispose();
                    _indexLayout = null;
                }
            }

            base.Dispose(disposing);
        }

    }
}
