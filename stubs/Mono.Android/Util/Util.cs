// Stand-in for Android.Util: the log (written to the console's error stream when asked), display
// metrics of a phone-sized screen, and attribute sets read from layout XML.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public static partial class Log
    {
        /// <summary>Set ZENDELIX_LOG=1 to see the app's log.</summary>
        static readonly bool Enabled = System.Environment.GetEnvironmentVariable("ZENDELIX_LOG") == "1";

        static int Write(string level, string tag, string msg)
        {
            if (Enabled) Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
    }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public int DensityDpi { get; set; } = 320;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Xdpi { get; set; } = 320;
        public float Ydpi { get; set; } = 320;
    }

    public partial interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>Java's format (%s, %d, %1$s ...) on .NET strings.</summary>
    public static partial class JavaFormat
    {
        public static string Format(string format, params object[] args)
        {
            var sb = new System.Text.StringBuilder();
            var next = 0;
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                if (c != '%' || i + 1 >= format.Length) { sb.Append(c); continue; }
                var j = i + 1;
                if (format[j] == '%') { sb.Append('%'); i = j; continue; }
                var index = -1;
                var start = j;
                while (j < format.Length && char.IsDigit(format[j])) j++;
                if (j < format.Length && format[j] == '$') { index = int.Parse(format.Substring(start, j - start)) - 1; j++; }
                else j = start;
                while (j < format.Length && "-#+ 0,(.0123456789".IndexOf(format[j]) >= 0) j++;
                if (j >= format.Length) { sb.Append(format, i, format.Length - i); break; }
                // A missing argument gives an empty string here, where Java's formatter throws
                // MissingFormatArgumentException.
                var arg = index >= 0 ? (index < args.Length ? args[index] : null) : (next < args.Length ? args[next++] : null);
                // Flags, width and precision are dropped, and every conversion but n prints the
                // argument's invariant string, unlike Java's formatter.
                sb.Append(format[j] == 'n' ? "\n" : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
                i = j;
            }
            return sb.ToString();
        }
    }
}
