// Stand-in members that the app's screens (activities, fragments, dialogs, adapters) use on
// classes of the Views, Widget, Graphics and Text stand-ins.
using System;
using Android.Runtime;

namespace Android.Views
{
    public abstract partial class OrientationEventListener
    {
        protected OrientationEventListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
