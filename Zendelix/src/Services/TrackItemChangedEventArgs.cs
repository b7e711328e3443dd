/*
 * Event data holding one integer position, passed to subscribers of Player.TrackItemChanged.
 */
using System;

namespace Zendelix.Services
{
    public class TrackItemChangedEventArgs : EventArgs
    {
        public int Position { get; set; }

        public TrackItemChangedEventArgs(int position)
        {
            Position = position;
        }
    }
}
