/*
 * Authentication request body; Preserve(AllMembers = true) keeps every property from being
 * stripped by the Xamarin.Android linker.
 */
using Android.Runtime;

namespace Zendelix.Dto.Requests
{
    [Preserve(AllMembers = true)]
    public class AuthenticateRQ
    {
        public string UserName { get; set; }
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string Source { get; set; }
        public string App { get; set; }
    }
}
