/*
 * Declares four small interfaces, each with a single member: Appeared with a toggle flag, an
 * EditMode property, SetNotifCount taking a count, and a ScrollViewEx exposed as
 * ContainerScroller.
 */
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Graphics;
using System.Drawing.Drawing2D;
using Zendelix.Adapters;
using Zendelix.Views;

namespace Zendelix
{
    public interface IBindablePlayer
    {
        void Appeared(bool toggle);
    }

    public interface IEditablePlayer
    {
        bool EditMode { get; set; }
    }

    public interface IHandlesNotifications
    {
        void SetNotifCount(int count);
    }

    public interface IScrollablePager
    {
        ScrollViewEx ContainerScroller { get; }
    }
}
