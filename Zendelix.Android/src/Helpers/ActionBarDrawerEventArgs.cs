/*
 * Event data for drawer callbacks: the drawer view, a float slide offset and an integer new state,
 * all settable properties with no logic of their own.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Support.V4.App;
using System.Net.Mime;
using Zendelix.Activities;
using Zendelix.Services;
using Zendelix.Fragments;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Java.Lang;
using Android.Views;
using Exception = Java.Lang.Exception;

namespace Zendelix.Helpers
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView { get; set; }

        public float SlideOffset { get; set; }

        public int NewState { get; set; }
    }
}
