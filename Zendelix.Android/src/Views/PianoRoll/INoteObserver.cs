/*
 * Declares two callbacks: NoteOn receives a note number and velocity, while NoteOff receives only
 * the note number.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using IWindowManager = Android.Views.IWindowManager;

namespace Zendelix.Views.PianoRoll
{
    public interface INoteObserver
    {
        void NoteOn(int note, int velocity);
        void NoteOff(int note);
    }
}
