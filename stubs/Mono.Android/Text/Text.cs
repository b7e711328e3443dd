// Stand-in for Android.Text: plain and spanned character sequences, editables, text watchers and
// the HTML reader (tags are dropped, entities decoded).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public static partial class TextUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
        public static bool IsEmpty(Java.Lang.ICharSequence text) => text == null || text.ToString().Length == 0;
        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);
        public static string HtmlEncode(string s) => System.Net.WebUtility.HtmlEncode(s);
        public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationVisiblePassword = 144, TextVariationPersonName = 96,
        TextVariationUri = 16, TextFlagCapSentences = 16384, TextFlagCapWords = 8192, TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288,
        NumberFlagDecimal = 8192, NumberFlagSigned = 4096
    }

    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    public partial interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
    }

    public partial interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public partial interface IEditable : ISpannable
    {
        IEditable Append(string text);
        IEditable Insert(int where, string text);
        IEditable Delete(int start, int end);
        IEditable Replace(int start, int end, string text);
        void Clear();
        int Length();
    }

    /// <summary>Text with spans (styles kept as objects with their ranges).</summary>
    public partial class SpannableString : Java.Lang.Object, ISpannable
    {
        protected string Text;
        protected readonly List<(Java.Lang.Object what, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string source) { Text = source ?? ""; }
        public SpannableString(Java.Lang.ICharSequence source) { Text = source?.ToString() ?? ""; if (source is SpannableString s) Spans.AddRange(s.Spans); }

        public int Length() => Text.Length;
        public char CharAt(int index) => Text[index];
        /// <summary>
        /// The flags are ignored, and setting the same object again adds a second entry. Android
        /// instead moves the existing span and uses the flags to decide whether it grows when text
        /// is inserted at its edges.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));
        public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.what == what);
        /// <summary>
        /// The type argument is ignored, so spans of every class that overlap the range come back,
        /// whereas Android returns only spans of the given class.
        /// </summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) => Spans.Where(s => s.start < end && s.end > start).Select(s => s.what).ToArray();
        public int GetSpanStart(Java.Lang.Object tag) => Spans.Where(s => s.what == tag).Select(s => s.start).DefaultIfEmpty(-1).First();
        public int GetSpanEnd(Java.Lang.Object tag) => Spans.Where(s => s.what == tag).Select(s => s.end).DefaultIfEmpty(-1).First();
        public IReadOnlyList<(Java.Lang.Object what, int start, int end)> AllSpans => Spans;
        public override string ToString() => Text;
    }

    public partial class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder() : base("") { }
        public SpannableStringBuilder(string text) : base(text) { }
        public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text) { }

        public IEditable Append(string text) { Text += text; return this; }
        public SpannableStringBuilder Append(Java.Lang.ICharSequence text)
        {
            var offset = Text.Length;
            Text += text?.ToString();
            if (text is SpannableString s) foreach (var span in s.AllSpans) Spans.Add((span.what, span.start + offset, span.end + offset));
            return this;
        }
        /// <summary>
        /// Insert, Delete and Replace here leave span ranges unchanged. Android shifts and trims
        /// spans to follow the edited text.
        /// </summary>
        public IEditable Insert(int where, string text) { Text = Text.Insert(where, text); return this; }
        public IEditable Delete(int start, int end) { Text = Text.Remove(start, end - start); return this; }
        public IEditable Replace(int start, int end, string text) { Text = Text.Remove(start, end - start).Insert(start, text); return this; }
        public void Clear() { Text = ""; Spans.Clear(); }
    }

    public partial interface ITextWatcher : Android.Runtime.IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public partial interface IInputFilter : Android.Runtime.IJavaObject { }

    public partial class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public partial class TextPaint : Android.Graphics.Paint
    {
        public TextPaint() { }
        public TextPaint(Android.Graphics.PaintFlags flags) : base(flags) { }
        public float Density { get; set; } = 1;
    }

    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public static partial class Html
    {
        /// <summary>The text of the HTML: line breaks for br and paragraphs, tags dropped, entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            // Tags are only stripped, so bold, italic, links and other markup give no spans.
            // Android's FromHtml turns them into style spans.
            var text = Regex.Replace(source ?? "", "<br\\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", "");
            return new SpannableString(System.Net.WebUtility.HtmlDecode(text));
        }

        /// <summary>
        /// The flags are ignored here, while Android uses them to choose how block elements such as
        /// paragraphs are separated.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
    }
}

namespace Android.Text.Method
{
    public partial interface IMovementMethod : Android.Runtime.IJavaObject { }
    public partial interface ITransformationMethod : Android.Runtime.IJavaObject { }

    public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public partial class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }

    public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android.Text.Style
{
    public abstract partial class CharacterStyle : Java.Lang.Object { }
    public partial class ForegroundColorSpan : CharacterStyle { public ForegroundColorSpan(Android.Graphics.Color color) { ForegroundColor = color.ToArgb(); } public int ForegroundColor { get; } }
    public partial class RelativeSizeSpan : CharacterStyle { public RelativeSizeSpan(float proportion) { SizeChange = proportion; } public float SizeChange { get; } }
    public partial class AbsoluteSizeSpan : CharacterStyle { public AbsoluteSizeSpan(int size, bool dip) { Size = size; } public int Size { get; } }
    public partial class SuperscriptSpan : CharacterStyle { }
    public partial class StyleSpan : CharacterStyle { public StyleSpan(Android.Graphics.TypefaceStyle style) { Style = style; } public Android.Graphics.TypefaceStyle Style { get; } }
    public partial class TypefaceSpan : CharacterStyle { public TypefaceSpan(string family) { Family = family; } public string Family { get; } }
    public partial class UnderlineSpan : CharacterStyle { }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public partial class TypedValue : Java.Lang.Object
    {
        public int Data;
        public int ResourceId;
        public int Type;

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }

        /// <summary>
        /// Returns data unchanged, unlike Android, which unpacks the value and unit from data and
        /// converts them to whole pixels using the metrics.
        /// </summary>
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics) => data;
    }
}

namespace Java.Lang
{
    /// <summary>A Java class object (what typeof(...) becomes when handed to Java).</summary>
    public partial class Class : Object
    {
        public Class(Type type) { Type = type; }
        public Type Type { get; }
        public static Class FromType(Type type) => new Class(type);
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;
    }
}

namespace Android.Text.Style
{
    public partial class ScaleXSpan : CharacterStyle { public ScaleXSpan(float proportion) { ScaleX = proportion; } public float ScaleX { get; } }
}
