// Stand-in for Android.Graphics.Drawables: drawables keep their bounds, colours, layers and
// states; drawing them draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        public partial interface ICallback : Android.Runtime.IJavaObject
        {
            void InvalidateDrawable(Drawable who);
            void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when);
            void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what);
        }

        Rect _bounds = new Rect();
        public Rect Bounds { get => _bounds; set => _bounds = value; }
        public void SetBounds(int left, int top, int right, int bottom) => _bounds.Set(left, top, right, bottom);
        public void SetBounds(Rect bounds) => _bounds = new Rect(bounds);
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public virtual int MinimumWidth => Math.Max(0, IntrinsicWidth);
        public virtual int MinimumHeight => Math.Max(0, IntrinsicHeight);
        public virtual int Alpha { get; set; } = 255;
        public void SetAlpha(int alpha) => Alpha = alpha;
        public virtual int Opacity => -3;
        public int Level { get; private set; }
        public bool SetLevel(int level) { Level = level; return true; }
        public ICallback Callback { get; set; }
        public int[] GetState() => _state;
        int[] _state = new int[0];
        public virtual bool SetState(int[] stateSet) { _state = stateSet ?? new int[0]; return true; }
        public virtual bool IsStateful => false;
        public ColorFilter ColorFilter { get; private set; }
        public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;
        public virtual void SetTint(int tint) { }
        public virtual void SetTintList(Android.Content.Res.ColorStateList tint) { }
        public virtual Drawable Mutate() => this;
        public virtual Drawable Current => this;
        public virtual void Draw(Canvas canvas) => canvas.DrawRect(new RectF(Bounds), new Paint());
        public void InvalidateSelf() => Callback?.InvalidateDrawable(this);
        public bool SetVisible(bool visible, bool restart) => true;
        public virtual ConstantState GetConstantState() => new ConstantState(this);

        public partial class ConstantState : Java.Lang.Object
        {
            readonly Drawable _drawable;
            public ConstantState(Drawable drawable) { _drawable = drawable; }
            public Drawable NewDrawable() => _drawable;
        }
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Android.Content.Res.Resources res, string filepath) { Bitmap = BitmapFactory.DecodeFile(filepath); }
        public Bitmap Bitmap { get; private set; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        public Paint Paint { get; } = new Paint();
        public bool AntiAlias { get; set; }
        public void SetAntiAlias(bool aa) => AntiAlias = aa;
        public Android.Views.GravityFlags Gravity { get; set; }
        public void SetTileModeXY(Shader.TileMode x, Shader.TileMode y) { }
        public void SetTargetDensity(int density) { }
    }


    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

    public partial class GradientDrawable : Drawable
    {
        public enum Orientation { TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr }

        public GradientDrawable() { }
        public GradientDrawable(Orientation orientation, int[] colors) { GradientOrientation = orientation; Colors = colors; }

        public Orientation GradientOrientation { get; set; }
        public int[] Colors { get; private set; }
        public void SetColors(int[] colors) => Colors = colors;
        public Color Color { get; private set; }
        public void SetColor(Color argb) => Color = argb;
        public void SetColor(int argb) => Color = new Color(argb);
        public float CornerRadius { get; private set; }
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetCornerRadii(float[] radii) { }
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetStroke(int width, Color color, float dashWidth, float dashGap) => SetStroke(width, color);
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public ShapeType Shape { get; private set; }
        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetSize(int width, int height) { _w = width; _h = height; }
        int _w = -1, _h = -1;
        public override int IntrinsicWidth => _w;
        public override int IntrinsicHeight => _h;
        public void SetGradientType(int gradient) { }
        public void SetGradientRadius(float radius) { }
    }

    public partial class LayerDrawable : Drawable
    {
        readonly Drawable[] _layers;
        public LayerDrawable(Drawable[] layers) { _layers = layers; }
        public int NumberOfLayers => _layers.Length;
        public Drawable GetDrawable(int index) => _layers[index];
        public void SetLayerInset(int index, int l, int t, int r, int b) { }
        public override int IntrinsicWidth => _layers.Select(l => l?.IntrinsicWidth ?? -1).DefaultIfEmpty(-1).Max();
        public override int IntrinsicHeight => _layers.Select(l => l?.IntrinsicHeight ?? -1).DefaultIfEmpty(-1).Max();
    }

    /// <summary>Drawables by view state; the current one follows the state set on it.</summary>
    public partial class StateListDrawable : Drawable
    {
        readonly List<(int[] states, Drawable drawable)> _states = new List<(int[], Drawable)>();
        public void AddState(int[] stateSet, Drawable drawable) => _states.Add((stateSet, drawable));
        public override bool IsStateful => true;
        public override Drawable Current
        {
            get
            {
                var current = GetState();
                foreach (var (states, drawable) in _states)
                    if (states.All(s => s < 0 ? !current.Contains(-s) : current.Contains(s))) return drawable;
                return null;
            }
        }
        public int StateCount => _states.Count;
    }

    public partial class InsetDrawable : Drawable
    {
        public InsetDrawable(Drawable drawable, int inset) { Drawable = drawable; }
        public InsetDrawable(Drawable drawable, int l, int t, int r, int b) { Drawable = drawable; }
        public Drawable Drawable { get; }
    }

    public partial class ShapeDrawable : Drawable
    {
        public ShapeDrawable() { }
        public Paint Paint { get; } = new Paint();
    }

    public partial class PictureDrawable : Drawable
    {
        public PictureDrawable(Picture picture) { Picture = picture; }
        public Picture Picture { get; set; }
        public override int IntrinsicWidth => Picture?.Width ?? -1;
        public override int IntrinsicHeight => Picture?.Height ?? -1;
    }

    public partial class AnimationDrawable : Drawable
    {
        public void Start() { }
        public void Stop() { }
        public bool IsRunning => false;
    }
}
