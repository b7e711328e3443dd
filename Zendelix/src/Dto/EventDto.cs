/*
 * Data object for an event on a song or track, with its EventType, author and timestamps.
 */
using System;
using Zendelix.Sequencer;

namespace Zendelix.Dto
{
    public class EventDto
    {
        public string Id { get; set; }
        public EventType TypeId { get; set; }
        public SongDto Song { get; set; }
        public TrackDto Track { get; set; }
        public UserDto CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Nullable, so null when no view time is set.
        /// </summary>
        public DateTime? ViewedAt { get; set; }
    }
}
