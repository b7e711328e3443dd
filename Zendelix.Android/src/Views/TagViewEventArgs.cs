/*
 * Event arguments carrying one string, which the constructor sets.
 */
using System;

namespace Zendelix.Views
{
    public class TagViewEventArgs : EventArgs
    {
        public string Text { get; set; }
        public TagViewEventArgs(string tag) => Text = tag;
    }
}
