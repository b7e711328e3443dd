/*
 * Carries what a preview request needs, which is an item's id, local id, track type and editor
 * mode. It also carries a callback that the handler calls through PlayFinished once playback ends.
 */
using System;

using Zendelix.Enums;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix.Fragments
{
    public class NeedPlayPreviewArgs : EventArgs
    {
        #region Fields

        private EventHandler playFinished;

        #endregion

        public string Id
        {
            get;
            set;
        }

        public int? LocalId
        {
            get;
            set;
        }

        public TrackType? TrackType
        {
            get;
            set;
        }

        public EditorUIMode  ItemType
        {
            get;
            set;
        }

        public NeedPlayPreviewArgs(string id, int? localId, TrackType? trackType, EditorUIMode itemType, EventHandler playFinished)
        {
            Id = id;
            LocalId = localId;
            TrackType = trackType;
            ItemType = itemType;

            this.playFinished = playFinished;
        }

        /// <summary>
        /// Invokes the stored callback with these args as sender. It does nothing when no callback
        /// was given.
        /// </summary>
        public void PlayFinished()
        {
            if (playFinished != null)
                playFinished(this, EventArgs.Empty);
        }
    }
}
