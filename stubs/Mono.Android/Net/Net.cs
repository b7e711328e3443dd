// Stand-in for Android.Net: URIs (parsed with System.Uri rules where they fit, kept verbatim
// otherwise) and a connectivity manager that reports the machine's network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static readonly Uri Empty = Parse("");

        /// <summary>
        /// A null string gives an empty URI here, while Android's Uri.parse throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new StringUri(uriString ?? "");

        /// <summary>
        /// The scheme-specific part and fragment are joined verbatim here; Android's fromParts
        /// encodes them.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment)
            => Parse(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));

        public static Uri FromFile(Java.IO.File file) => Parse("file://" + file.AbsolutePath);

        /// <summary>Percent-encodes all but letters, digits and "_-!.~'()*".</summary>
        public static string Encode(string s) => s == null ? null : string.Concat(System.Text.Encoding.UTF8.GetBytes(s)
            .Select(b => char.IsAsciiLetterOrDigit((char)b) || "_-!.~'()*".IndexOf((char)b) >= 0 ? ((char)b).ToString() : "%" + b.ToString("X2")));

        public abstract string Scheme { get; }
        public abstract string Host { get; }
        public abstract string Path { get; }
        public abstract string Query { get; }
        public abstract string Fragment { get; }
        public abstract string SchemeSpecificPart { get; }
        public abstract string LastPathSegment { get; }
        public abstract IList<string> PathSegments { get; }
        public abstract string GetQueryParameter(string key);
        public abstract ICollection<string> QueryParameterNames { get; }
        /// <summary>
        /// Path is kept undecoded here, so EncodedPath equals Path and EncodedQuery returns the
        /// decoded Query; on Android getPath decodes, and the encoded forms stay encoded.
        /// </summary>
        public string EncodedPath => Path;
        public string EncodedQuery => Query;
        /// <summary>
        /// Authority here is just the host, and Port is always -1. Android keeps user info and port
        /// in the authority and reports any port the URI names.
        /// </summary>
        public string Authority => Host;
        public int Port => -1;

        public override bool Equals(object obj) => obj is Uri u && u.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();

        sealed partial class StringUri : Uri
        {
            readonly string _text;
            readonly string _scheme, _ssp, _fragment, _authority, _path, _query;

            public StringUri(string text)
            {
                _text = text;
                var rest = text;
                var hash = rest.IndexOf('#');
                if (hash >= 0) { _fragment = rest.Substring(hash + 1); rest = rest.Substring(0, hash); }
                var colon = rest.IndexOf(':');
                var slash = rest.IndexOf('/');
                if (colon > 0 && (slash < 0 || colon < slash)) { _scheme = rest.Substring(0, colon); rest = rest.Substring(colon + 1); }
                _ssp = rest;
                if (rest.StartsWith("//"))
                {
                    rest = rest.Substring(2);
                    var end = rest.IndexOfAny(new[] { '/', '?' });
                    _authority = end < 0 ? rest : rest.Substring(0, end);
                    rest = end < 0 ? "" : rest.Substring(end);
                }
                var q = rest.IndexOf('?');
                if (q >= 0) { _query = rest.Substring(q + 1); rest = rest.Substring(0, q); }
                _path = _scheme != null && _authority == null && !rest.StartsWith("/") ? null : rest;
            }

            public override string Scheme => _scheme;
            public override string Host => _authority == null ? null : _authority.Split('@').Last().Split(':')[0];
            public override string Path => _path;
            public override string Query => _query == null ? null : System.Uri.UnescapeDataString(_query);
            public override string Fragment => _fragment;
            public override string SchemeSpecificPart => _ssp;
            public override IList<string> PathSegments => (_path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries)
                .Select(System.Uri.UnescapeDataString).ToList();
            public override string LastPathSegment => PathSegments.LastOrDefault();

            IEnumerable<(string key, string value)> Pairs => (_query ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .Select(p => (System.Uri.UnescapeDataString(p[0]), p.Length > 1 ? System.Uri.UnescapeDataString(p[1].Replace('+', ' ')) : ""));

            public override string GetQueryParameter(string key) => Pairs.Where(p => p.key == key).Select(p => p.value).FirstOrDefault();
            public override ICollection<string> QueryParameterNames => Pairs.Select(p => p.key).Distinct().ToList();
            public override string ToString() => _text;
        }
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; internal set; }
        public bool IsConnectedOrConnecting => IsConnected;
        public bool IsAvailable => IsConnected;
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        static bool _online = true;

        /// <summary>Whether the device is on line; the host or a test may turn it off. A change is broadcast, as Android does.</summary>
        public static bool Online
        {
            get => _online;
            set
            {
                if (_online == value) return;
                _online = value;
                if (Android.App.Application.Context != null)
                    Android.Content.BroadcastReceiver.Dispatch(Android.App.Application.Context, new Android.Content.Intent(ConnectivityAction));
            }
        }

        public NetworkInfo ActiveNetworkInfo => Online ? new NetworkInfo { IsConnected = true } : null;
    }
}
