/*
 * Tempo slider for the editor menu: a SeekBar whose raw progress is mapped linearly onto a
 * mode-specific range, 5 to 100 for songs and 40 to 300 bpm otherwise, and reported through
 * ValueChanged. The thumb is redrawn as a circle carrying the current text whenever SetSliderText
 * changes it. Value converts in both directions and does not raise ValueChanged on programmatic
 * sets. The mapping reads EditorType, which the owner sets, while the bound labels and the solo
 * lock read ParentMenu.EditorType.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Enums;
using static Zendelix.Graphics.Elements;
using Color = Android.Graphics.Color;

namespace Zendelix.Fragments
{
    public class EditorMenuSlider : BaseFragment
    {
        /// <summary>
        /// Track tempo bounds in bpm; GetActualProgress maps raw progress onto this span of 260.
        /// </summary>
        public const int TrackMinValue = 40;
        public const int TrackMaxValue = 300;

        /// <summary>
        /// The song bound labels 0.1x and 2x match these bounds times SongValueMultiplier: 5 × 0.02
        /// = 0.1 and 100 × 0.02 = 2.
        /// </summary>
        public const int SongDefaultValue = 50;
        public const int SongMinValue = 5;
        public const int SongMaxValue = 100;
        public const float SongValueMultiplier = 0.02f;

        private SeekBar _slider;
        private string _text;
        private float _thumbSize;
        private float _textSize;
        public Action<int> ValueChanged { get; set; }
        public EditorUIMode EditorType { get; set; }
        /// <summary>
        /// Reads and writes in tempo units, not raw progress; it needs _slider, so it is usable
        /// only after OnCreateView.
        /// </summary>
        public int Value
        {
            get => GetActualProgress(_slider.Progress);
            set
            {
                // Detach the handler while setting progress so a programmatic set does not echo
                // back through ValueChanged.
                _slider.ProgressChanged -= TempoChanged;
                _slider.Progress = GetValueFromActualProgress(value);
                _slider.ProgressChanged += TempoChanged;
            }
        }
        public string TextValue { set => SetSliderText(value); }

        Color emsBorderColor = new Color(0xde, 0xde, 0xde);
        Color emsTextColor = new Color(0x40, 0x3f, 0x4a);
        
        private EditorMenuFragment ParentMenu => ParentFragment as EditorMenuFragment;

        public EditorMenuSlider()
        {
        }

        public EditorMenuSlider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _thumbSize = Activity.Resources.GetDimension(Resource.Dimension.ems_slider_setting);
            _textSize = Activity.Resources.GetDimension(Resource.Dimension.ems_slider_text_size);

            var view = inflater.Inflate(Resource.Layout.ems_slider, null);
            var leftBoundTextView = view.FindViewById<TextView>(Resource.Id.ems_slider_maxvalue);
            var rightBoundTextView = view.FindViewById<TextView>(Resource.Id.ems_slider_minvalue);
            // Bound labels show speed multipliers for songs and bpm for other editors.
            if (ParentMenu.EditorType == EditorUIMode.Song)
            {
                leftBoundTextView.Text = "0.1x";
                rightBoundTextView.Text = "2x";
            }
            else
            {
                leftBoundTextView.Text = TrackMinValue + " " + GetString("bpm");
                rightBoundTextView.Text = TrackMaxValue + " " + GetString("bpm");
            }

            _slider = view.FindViewById<SeekBar>(Resource.Id.ems_slider);
            _slider.ProgressChanged += TempoChanged;
            UpdateSlider();

            // The solo editor shows the slider but does not allow changing it.
            if (ParentMenu.EditorType == EditorUIMode.Solo)
            {
                _slider.Enabled = false;
            }

            return view;
        }

        public void SetSliderText(string text)
        {
            if (text != null)
            {
                _text = text;
                UpdateSlider();
            }
        }

        /// <summary>
        /// Rebuilds the thumb with _text inside it; horizontal padding of half the thumb size keeps
        /// it from being clipped at either end.
        /// </summary>
        private void UpdateSlider()
        {
            var thumb = GetCircleIcon(_thumbSize, true, true, _text, _textSize, emsBorderColor, emsTextColor);
            _slider.SetThumb(thumb);
            _slider.SetPadding((int)(_thumbSize / 2), 0, (int)(_thumbSize / 2), 0);
        }

        private void TempoChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            ValueChanged?.Invoke(GetActualProgress(e.Progress));
        }

        /// <summary>
        /// Maps raw progress on a 0 to 1000 scale to tempo: in track mode, progress 500 gives
        /// 260/1000 × 500 = 130, plus 40 = 170 bpm; in song mode, 500 gives 95/1000 × 500 = 47.5,
        /// rounded to even 48, plus 5 = 53.
        /// </summary>
        private int GetActualProgress(int sliderValue)
        {
            int boundsDif;
            int leftBound; 
            int actualProgress;

            if(EditorType == EditorUIMode.Song)
            {
                leftBound = SongMinValue;
                boundsDif = SongMaxValue - SongMinValue;
            }
            else
            {
                leftBound = TrackMinValue;
                boundsDif = TrackMaxValue - TrackMinValue;
            }

            actualProgress = (int)Math.Round((boundsDif / 1000f) * sliderValue);

            return leftBound + actualProgress;
        }

        /// <summary>
        /// Inverse of GetActualProgress, where leftBound holds the offset above the minimum: the
        /// song default 50 gives (50 − 5) × 1000/95 ≈ 473.7, rounded to 474, which maps back to 5 +
        /// round(45.03) = 50. Values below the minimum give negative progress.
        /// </summary>
        private int GetValueFromActualProgress(int actualProgress)
        {
            int boundsDif;
            int leftBound;
            int sliderProgress;

            if (EditorType == EditorUIMode.Song)
            {
                leftBound = actualProgress - SongMinValue;
                boundsDif = SongMaxValue - SongMinValue;
            }
            else
            {
                leftBound = actualProgress - TrackMinValue;
                boundsDif = TrackMaxValue - TrackMinValue;
            }

            sliderProgress = (int)Math.Round((1000f / boundsDif) * leftBound);

            return sliderProgress;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drop the subscriber and unhook the handler before disposing the SeekBar.
                ValueChanged = null;

                if (_slider != null)
                {
                    _slider.ProgressChanged -= TempoChanged;
                    _slider.Dispose();
                    _slider = null;
                }

                if (View != null)
                    View.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
