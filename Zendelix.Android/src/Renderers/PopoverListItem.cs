/*
 * Describes one entry of a popover list. It holds a selection flag and a default flag, and picks
 * list and single-item font sizes by device class, larger on devices that are not phones.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.Lang;

using Zendelix.EngineElements;
using Zendelix.Helpers;

namespace Zendelix.Renderers
{
    internal class PopoverListItem : Renderer
    {
        private bool _isSelected;
        public bool IsDefault;
        /// <summary>
        /// 30 on a phone and 40 otherwise. The value is read on each access, so it follows
        /// PlatformHelper.IsPhone at the time of use.
        /// </summary>
        private static float SingleFontSize { get { return PlatformHelper.IsPhone ? 30 : 40; } }
        private static float ListFontSize { get { return PlatformHelper.IsPhone ? 17 : 30; } }
        /// <summary>
        /// A plain wrapper around _isSelected with no side effects.
        /// </summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set { this._isSelected = value; }
        }

        public PopoverListItem(object context, Element element, RectangleF frame, string text, bool isSelected) : base(context, element, frame)
        {
        }

        public PopoverListItem(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {}

        public static ViewGroup MakeItemsList(string[] items, int selectedIdx, RectangleF keyRect, string root = null)
        {
            return null;
        }

        public static ViewGroup MakeSingleItem(string names, RectangleF keyRect)
        {
            return null;
        }
    }
}
