using System;
using Android.Runtime;

namespace Zendelix
{
    /// <summary>
    /// Base of the pop-up screens (PopupActivityTheme) that edit one part of a song, a track, the
    /// profile or the settings: sections, solo settings, save song, save track, settings,
    /// signature, profile settings and guitar fingerings. Services, the autosave timer, the
    /// navigation objects and the subscription checks all come from BaseBarActivity.
    /// </summary>
    public class BaseDialogBarActivity : BaseBarActivity
    {
        public BaseDialogBarActivity()
        {
        }

        public BaseDialogBarActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
