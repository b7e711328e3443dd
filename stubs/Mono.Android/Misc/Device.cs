// Stand-in for Android.Telephony and Android.Locations: the app imports them; the device has no
// phone or location service.
namespace Android.Telephony
{
    public partial class TelephonyManager : Java.Lang.Object
    {
        public string NetworkCountryIso => "";
    }
}

namespace Android.Locations
{
    public partial class LocationManager : Java.Lang.Object
    {
    }
}
