/*
 * Edits one drum-grid event in a dialog. The form is built from the event's current behavior,
 * octave, bar and velocity, and each editing control writes its change straight back into that
 * Event. The owning DrumsGrid is reached through a weak reference. After a behavior, octave or bar
 * change, the grid is asked to reload its current grid item. The remove button deletes the event
 * from the grid's section and closes the dialog. Event must be set before the dialog is shown, and
 * Dispose detaches the handlers wired in OnCreateDialog.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Zendelix.Sequencer;
using Android.Widget;
using Zendelix.Views;
using Android.Support.V4.App;
using Zendelix.Helpers;
using Zendelix.Enums;
using System.Collections.Generic;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using NumberPicker = Zendelix.Views.NumberPicker;

namespace Zendelix.Dialogs
{
    internal class DrumItemEditorDialog : DialogFragment, NumberPicker.ValueChangeListener
    {
        /// <summary>
        /// Held weakly, so Parent yields null once the grid is gone; it also stays null when the
        /// system recreates the dialog through the parameterless constructor.
        /// </summary>
        private WeakReference wParent;
        private Event _event;
        private NumberPicker _barsPicker;
        private NumberPicker _octavesPicker;
        private SeekBar _velocitySeeker;
        private TextView _velocityText;
        private Button _removeButton;
        private Spinner _behaviorSpinner;
        private string[] _behaviors;

        public DrumsGrid Parent
        {
            get { return this.wParent == null ? null : this.wParent.Target as DrumsGrid; }
        }

        /// <summary>
        /// Must be assigned before the dialog is shown; OnCreateDialog dismisses the dialog when it
        /// is still null.
        /// </summary>
        public Event Event
        {
            get { return _event; }
            set
            {
                _event = value;
            }
        }

        /// <summary>
        /// Used when the system recreates the fragment; with no parent set, OnCreateDialog closes
        /// the dialog straight away.
        /// </summary>
        public DrumItemEditorDialog()
        {
        }

        public DrumItemEditorDialog(DrumsGrid parent)
        {
            this.wParent = new WeakReference(parent);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // A recreated dialog has no grid or event to edit, so it dismisses itself and returns
            // a plain base dialog instead of building the form.
            if (this.Parent == null || _event == null)
            {
                DismissAllowingStateLoss();
                return base.OnCreateDialog(savedInstanceState);
            }

            var builder = new AlertDialog.Builder(Activity);

            View view = Activity.LayoutInflater.Inflate(Resource.Layout.drum_item, null);

            _behaviors = NoteBehaviorHelper.GetBehaviorNames();

            _behaviorSpinner = view.FindViewById<Spinner>(Resource.Id.behaviors_spinner);
            ArrayAdapter<string> behaviorsAdapter = new ArrayAdapter<string>(_behaviorSpinner.Context, Resource.Layout.behavior_sitem, _behaviors);
            behaviorsAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _behaviorSpinner.Adapter = behaviorsAdapter;
            // The spinner is filled from GetBehaviorNames, and its position is later used as an
            // index into GetBehaviors, so both lists must share one order.
            _behaviorSpinner.SetSelection(NoteBehaviorHelper.GetBehaviorIndex(_event.Behavior));
            _behaviorSpinner.ItemSelected += BehaviorSelected;

            // The octave row exists only in Solo mode; in other modes _octavesPicker stays null,
            // which Dispose allows for.
            if (this.Parent.UIMode == EditorUIMode.Solo)
            {
                // The octave comes from the whole note. A missing note counts as 36, giving 36 /
                // 12 = 3, which the picker shows as 3 - 1 = 2, its minimum.
                // onNumberPickerValueChange undoes the same offset.
                int currOctave = (_event.Note.HasValue ? _event.Note.Value : 36) / 12;
                _octavesPicker = view.FindViewById<NumberPicker>(Resource.Id.octave_picker);
                _octavesPicker.setMinValue(2);
                _octavesPicker.setMaxValue(6);
                _octavesPicker.setValue(currOctave - 1, true);
                _octavesPicker.setOnValueChangeListener(this);
            }
            else
            {
                view.FindViewById<RelativeLayout>(Resource.Id.octave_layout).Visibility = ViewStates.Gone;
            }

            _barsPicker = view.FindViewById<NumberPicker>(Resource.Id.bar_picker);
            _barsPicker.setMinValue(1);
            _barsPicker.setMaxValue(this.Parent.Section.Bars);
            // The picker is 1-based while Event.Bar is 0-based: bar 0 shows as 1, and a picked 4
            // is stored as 3.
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
            // Comparing first means a selection that reports the behavior the event already has,
            // such as the spinner's initial SetSelection, does not reload the grid item. A null
            // Behavior compares as the enum's default value.
            if (_event.Behavior.GetValueOrDefault() != type)
            {
                _event.Behavior = type;
                this.Parent.ReloadCurrGridItem();
            }
        }

        /// <summary>
        /// Returns the pitch within the octave, 0 to 11. A missing note is again counted as 36,
        /// which gives 0.
        /// </summary>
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
            // A progress of 0 is stored as velocity 1, so this slider never sets the velocity to
            // zero. The label shows the stored value, not the raw progress.
            _event.Velocity = (e.Progress > 0) ? e.Progress : 1;
            _velocityText.Text = _event.Velocity.ToString();
        }

        public void onNumberPickerValueChange(NumberPicker picker, int value)
        {
            if (picker.Id == Resource.Id.octave_picker)
            {
                // Keeps the pitch class and replaces the octave. For note 50 (pitch 2, picker
                // showing 3), picking 4 gives (4 + 1) * 12 + 2 = 62.
                _event.Note = ((value + 1) * 12) + GetEventNote();
            }
            else if (picker.Id == Resource.Id.bar_picker)
            {
                _event.Bar = value - 1;
            }

            // Runs after either picker change, so the grid item reflects the new note or bar.
            this.Parent.ReloadCurrGridItem();
        }

        /// <summary>
        /// Undoes the wiring done in OnCreateDialog. Each view is checked for null because the form
        /// may never have been built, as in the early dismiss path, and the octave picker is absent
        /// outside Solo mode.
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
                if (this._octavesPicker != null)
                {
                    _octavesPicker.removeOnValueChangeListener();
                    _octavesPicker.Dispose();
                    _octavesPicker = null;
                }
            }

            base.Dispose(disposing);
        }

    }
}
