// Stand-in for Android.Widget: text, buttons, images, bars, layouts, scroll views, adapters and
// the adapter views that make their item views through them, toasts. Toasts that are shown are
// kept in Toast.Shown for the host to print.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Views keep their state in plain fields and raise their events synchronously from the setters
    /// that change it. OnMeasure sizes come from rough estimates, not from real text or image
    /// metrics, and many styling setters keep nothing. Input can be driven through
    /// TextView.OnEditorAction, SeekBar.DragTo and SeekBar.OnTouchEvent.
    /// </summary>
    public enum ToastLength { Short = 0, Long = 1 }
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public partial class Toast : Java.Lang.Object
    {
        public static readonly List<string> Shown = new List<string>();

        public string Text { get; private set; }
        public View View { get; set; }
        public ToastLength Duration { get; set; }

        public Toast(Context context) { }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);

        /// <summary>
        /// Gravity and offsets are ignored here; on Android they place the toast on the screen.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void SetText(string s) => Text = s;
        public void Show() { lock (Shown) Shown.Add(Text ?? (View as TextView)?.Text); }
        /// <summary>
        /// Does nothing in this stub, so a cancelled toast's text stays in Shown; on Android it
        /// hides the toast.
        /// </summary>
        public void Cancel() { }
    }

    public partial class TextView : View
    {
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public partial interface IOnEditorActionListener : Android.Runtime.IJavaObject
        {
            bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e);
        }

        public TextView(Context context) : this(context, null) { }
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (attrs == null) return;
            _text = AttributeValues.String(context, attrs, "text") ?? "";
            Hint = AttributeValues.String(context, attrs, "hint");
            var size = attrs.GetAttributeValue(null, "textSize");
            if (size != null) TextSize = AttributeValues.ParseDimension(size);
            var color = attrs.GetAttributeValue(null, "textColor");
            if (color != null && !color.StartsWith("@drawable")) _textColor = Graphics.ColorParser.Parse(context, color);
            if (attrs.GetAttributeValue(null, "textAllCaps") == "true") AllCaps = true;
        }
        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        string _text = "";
        Java.Lang.ICharSequence _formatted;

        public virtual string Text
        {
            get => _text;
            set => SetText(value, BufferType.Normal);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => _formatted ?? new Java.Lang.String(_text);
            set => SetText(value, BufferType.Normal);
        }

        public void SetText(string text, BufferType type) => ChangeText(text ?? "", null);
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => ChangeText(text?.ToString() ?? "", text);
        public void SetText(int resid) => ChangeText(Context.GetString(resid), null);
        public void SetText(char[] text, int start, int len) => ChangeText(new string(text, start, len), null);

        void ChangeText(string value, Java.Lang.ICharSequence formatted)
        {
            var before = _text;
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(before, 0, before.Length, value.Length));
            _text = value;
            _formatted = formatted;
            OnTextChanged(new Java.Lang.String(value), 0, before.Length, value.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, before.Length, value.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(EditableText));
            RequestLayout();
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

        /// <summary>
        /// A fresh copy is built on each call, so edits to it never reach the view's text, unlike
        /// Android, where an EditText returns its own buffer and a plain TextView may return null.
        /// </summary>
        public IEditable EditableText => new SpannableStringBuilder(_text);
        public int Length() => _text.Length;
        public string Hint { get; set; }
        public void SetHint(int resid) => Hint = Context.GetString(resid);
        public float TextSize { get; set; } = 14 * Android.Content.Res.Resources.System.DisplayMetrics.ScaledDensity;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = unit == ComplexUnitType.Px ? size : size * Android.Content.Res.Resources.System.DisplayMetrics.ScaledDensity;
        Color _textColor = Color.Black;
        public int CurrentTextColor => _textColor.ToArgb();
        public Android.Content.Res.ColorStateList TextColors => Android.Content.Res.ColorStateList.ValueOf(_textColor);
        public void SetTextColor(Color color) => _textColor = color;
        public void SetTextColor(Android.Content.Res.ColorStateList colors) => _textColor = new Color(colors.DefaultColor);
        public void SetHintTextColor(Color color) { }
        /// <summary>Styles are not read by the stand-in: the text keeps its size and colour.</summary>
        public void SetTextAppearance(Context context, int resId) { }
        public void SetLinkTextColor(Color color) { }
        public Typeface Typeface { get; set; } = Typeface.Default;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public GravityFlags Gravity { get; set; }
        public bool AllCaps { get; private set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        /// <summary>
        /// These line setters keep nothing here, so LineCount and the measured height follow
        /// newlines alone; on Android they limit or fix the lines shown.
        /// </summary>
        public void SetSingleLine() { }
        public void SetSingleLine(bool singleLine) { }
        public void SetLines(int lines) { }
        public void SetMaxLines(int maxlines) { }
        public void SetMinLines(int minlines) { }
        /// <summary>
        /// Counts newline characters only, with no wrapping to the width; Android takes the count
        /// from the laid-out text and gives 0 before layout.
        /// </summary>
        public int LineCount => Math.Max(1, _text.Count(c => c == '\n') + 1);
        public int LineHeight => (int)(TextSize * 1.2f);
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public InputTypes InputType { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public TextPaint Paint { get; } = new TextPaint();
        public string Error { get; set; }
        public void SetError(string error, Drawable icon) => Error = error;
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
        public void SetLineSpacing(float add, float mult) { }
        public void SetTextIsSelectable(bool selectable) { }
        public void SetHorizontallyScrolling(bool whether) { }
        /// <summary>
        /// Filters are dropped, so later text is never cut or changed by them as Android's input
        /// filters would do.
        /// </summary>
        public void SetFilters(IInputFilter[] filters) { }
        public void SetMaxWidth(int maxpixels) { }
        public void SetMaxHeight(int maxpixels) { }
        public void SetMinWidth(int minpixels) { }
        public void SetEms(int ems) { }
        public bool LinksClickable { get; set; }
        public int CompoundDrawablePadding { get; set; }
        public Drawable[] GetCompoundDrawables() => _compound;
        Drawable[] _compound = new Drawable[4];
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => _compound = new[] { left, top, right, bottom };
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables(left, top, right, bottom);
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
            => SetCompoundDrawables(Res(left), Res(top), Res(right), Res(bottom));
        Drawable Res(int id) => id == 0 ? null : Context.Resources.GetDrawable(id);

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
        IOnEditorActionListener _editorActionListener;
        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorActionListener = l;
        readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        /// <summary>
        /// Only the watcher's OnTextChanged and AfterTextChanged are wired; its BeforeTextChanged
        /// is never called here, unlike Android.
        /// </summary>
        public void AddTextChangedListener(ITextWatcher watcher) { _watchers.Add(watcher); TextChanged += (s, e) => watcher.OnTextChanged(new Java.Lang.String(Text), e.Start, e.BeforeCount, e.AfterCount); AfterTextChanged += (s, e) => watcher.AfterTextChanged(e.Editable); }
        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);

        /// <summary>The keyboard's action key (Done, Search ...), as the host's text command ends.</summary>
        public bool OnEditorAction(Android.Views.InputMethods.ImeAction action)
        {
            if (_editorActionListener != null && _editorActionListener.OnEditorAction(this, action, null)) return true;
            var args = new EditorActionEventArgs(false, action, null);
            EditorAction?.Invoke(this, args);
            return args.Handled;
        }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Width is estimated from the character count, e.g. 10 characters at TextSize 28 give
            // (int)(10 * 28 * 0.55) = 154 plus padding, where Android measures the glyphs with the
            // paint.
            var w = (int)(Math.Max(_text.Length, 1) * TextSize * 0.55f) + PaddingLeft + PaddingRight;
            var h = LineHeight * LineCount + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(w, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(h, MinimumHeight), heightMeasureSpec));
        }

        public override string ToString() => base.ToString() + " \"" + _text + "\"";
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        /// <summary>
        /// Only this constructor marks the field focusable; on Android every EditText is focusable
        /// through its default style.
        /// </summary>
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        /// <summary>
        /// An index past the end is clamped to the text length here, where Android throws
        /// IndexOutOfBoundsException; the two-argument overload checks nothing.
        /// </summary>
        public void SetSelection(int index) { SelectionStart = SelectionEnd = Math.Min(index, Text.Length); }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() { SelectionStart = 0; SelectionEnd = Text.Length; }
        public void Append(string text) => Text += text;
    }

    public partial class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract partial class CompoundButton : Button, ICheckable
    {
        public partial interface IOnCheckedChangeListener : Android.Runtime.IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { _checked = AttributeValues.Bool(attrs, "checked", false); }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        bool _checked;
        IOnCheckedChangeListener _listener;
        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                _listener?.OnCheckedChanged(this, value);
            }
        }
        public virtual void Toggle() => Checked = !Checked;
        public override bool PerformClick() { Toggle(); return base.PerformClick(); }
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => _listener = l;
        public void SetButtonDrawable(Drawable d) { }
        public void SetButtonDrawable(int resid) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public partial class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; } public bool IsChecked { get; } }
    }

    public partial interface ICheckable : Android.Runtime.IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public partial class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
        public void SetCheckMarkDrawable(int resid) { }
    }

    /// <summary>Scrolling physics: a fling ends at once at its final position.</summary>
    public partial class Scroller : Java.Lang.Object
    {
        public Scroller(Context context) { }
        public Scroller(Context context, Android.Views.Animations.IInterpolator interpolator) { }
        public int CurrX { get; private set; }
        public int CurrY { get; private set; }
        public int FinalX { get; private set; }
        public int FinalY { get; private set; }
        public bool IsFinished { get; private set; } = true;
        public void ForceFinished(bool finished) => IsFinished = finished;
        public void AbortAnimation() { CurrX = FinalX; CurrY = FinalY; IsFinished = true; }
        public void StartScroll(int startX, int startY, int dx, int dy) { FinalX = startX + dx; FinalY = startY + dy; CurrX = startX; CurrY = startY; IsFinished = false; }
        public void StartScroll(int startX, int startY, int dx, int dy, int duration) => StartScroll(startX, startY, dx, dy);
        public void Fling(int startX, int startY, int velocityX, int velocityY, int minX, int maxX, int minY, int maxY)
        {
            CurrX = startX; CurrY = startY;
            FinalX = Math.Max(minX, Math.Min(maxX, startX + velocityX / 4));
            FinalY = Math.Max(minY, Math.Min(maxY, startY + velocityY / 4));
            IsFinished = false;
        }
        /// <summary>One step brings the scroll to its end.</summary>
        public bool ComputeScrollOffset()
        {
            if (IsFinished) return false;
            CurrX = FinalX; CurrY = FinalY; IsFinished = true;
            return true;
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public partial class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public partial class ImageView : View
    {
        public enum ScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var src = AttributeValues.Reference(attrs, "src");
            if (src != 0) SetImageResource(src);
        }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }
        public ScaleType Scale { get; private set; }
        public void SetScaleType(ScaleType scaleType) => Scale = scaleType;
        public bool AdjustViewBounds { get; set; }
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; Invalidate(); }
        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
        public virtual void SetImageResource(int resId) => SetImageDrawable(resId == 0 ? null : Context.Resources.GetDrawable(resId));
        /// <summary>
        /// The URI is not read; the view always gets a transparent drawable, where Android loads
        /// the image.
        /// </summary>
        public void SetImageURI(Android.Net.Uri uri) => SetImageDrawable(new ColorDrawable(Color.Transparent));
        public void SetColorFilter(Color color) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void SetColorFilter(ColorFilter cf) { }
        public void ClearColorFilter() { }
        public int ImageAlpha { get; set; } = 255;
        public Matrix ImageMatrix { get; set; } = new Matrix();

        /// <summary>As Android, wraps its drawable and padding.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var w = Math.Max(0, Drawable?.IntrinsicWidth ?? 0) + PaddingLeft + PaddingRight;
            var h = Math.Max(0, Drawable?.IntrinsicHeight ?? 0) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(w, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(h, MinimumHeight), heightMeasureSpec));
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected ImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Max = AttributeValues.Int(attrs, "max", 100);
            _progress = AttributeValues.Int(attrs, "progress", 0);
            Indeterminate = AttributeValues.Bool(attrs, "indeterminate", false);
        }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        int _progress;
        public virtual int Progress
        {
            get => _progress;
            set => SetProgressInternal(value, false);
        }
        /// <summary>
        /// Progress is stored even while Indeterminate is set, whereas Android ignores progress
        /// changes in indeterminate mode.
        /// </summary>
        internal virtual void SetProgressInternal(int value, bool fromUser) => _progress = Math.Max(0, Math.Min(Max, value));
        /// <summary>
        /// Lowering Max here leaves a larger progress as it is; Android's setMax brings progress
        /// down to the new maximum.
        /// </summary>
        public virtual int Max { get; set; } = 100;
        public int SecondaryProgress { get; set; }
        public bool Indeterminate { get; set; }
        public Drawable ProgressDrawable { get; set; }
        public Drawable IndeterminateDrawable { get; set; }
        public void IncrementProgressBy(int diff) => Progress += diff;

        /// <summary>As Android, wraps its drawable and padding.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var w = Math.Max(0, ProgressDrawable?.IntrinsicWidth ?? 0) + PaddingLeft + PaddingRight;
            var h = Math.Max(0, ProgressDrawable?.IntrinsicHeight ?? 0) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(w, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(h, MinimumHeight), heightMeasureSpec));
        }
    }

    public abstract partial class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int ThumbOffset { get; set; }
        public Drawable Thumb { get; set; }
        public void SetThumb(Drawable thumb) => Thumb = thumb;
    }

    public partial class SeekBar : AbsSeekBar
    {
        public partial interface IOnSeekBarChangeListener : Android.Runtime.IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected SeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IOnSeekBarChangeListener _listener;
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        internal override void SetProgressInternal(int value, bool fromUser)
        {
            var old = Progress;
            base.SetProgressInternal(value, fromUser);
            if (old == Progress) return;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
            _listener?.OnProgressChanged(this, Progress, fromUser);
        }

        /// <summary>A user drag to the value: start, change, stop, as the bar reports them.</summary>
        public void DragTo(int value)
        {
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            _listener?.OnStartTrackingTouch(this);
            SetProgressInternal(value, true);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
            _listener?.OnStopTrackingTouch(this);
        }

        /// <summary>At least as tall as its thumb, as Android's seek bar style makes it.</summary>
        public override int MinimumHeight { get => Math.Max(base.MinimumHeight, 32); set => base.MinimumHeight = value; }

        /// <summary>A touch drags the thumb: down starts tracking, the touch's x sets the progress, up stops.</summary>
        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            if (!Enabled || Width == 0) return false;
            if (e.Action == Android.Views.MotionEventActions.Down) { StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this)); _listener?.OnStartTrackingTouch(this); }
            // X is mapped over the full width with no allowance for padding, e.g. x 150 on a
            // 300-wide bar with Max 100 gives 50; Android subtracts the padding first.
            SetProgressInternal((int)Math.Round(e.GetX() * Max / Width), true);
            if (e.Action == Android.Views.MotionEventActions.Up) { StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this)); _listener?.OnStopTrackingTouch(this); }
            return true;
        }

        public partial class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; } public int Progress { get; } public bool FromUser { get; }
        }
        public partial class StartTrackingTouchEventArgs : EventArgs { public StartTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
        public partial class StopTrackingTouchEventArgs : EventArgs { public StopTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
    }

    public partial class RatingBar : AbsSeekBar
    {
        public RatingBar(Context context) : base(context) { }
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// A plain value here, not tied to Progress, star count or step size as on Android.
        /// </summary>
        public float Rating { get; set; }
    }

    public partial class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
