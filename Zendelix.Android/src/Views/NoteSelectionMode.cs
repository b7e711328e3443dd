/*
 * Lists two ways to select a note, by string or by fret.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using System;
namespace Zendelix.Views
{
    public enum NoteSelectionMode
    {
        String,
        Fret
    }
}
