/*
 * Shared data shape for listed songs and tracks: identity and version, texts, engagement counters,
 * tags, author, inspiration sources, instruments, main track and the HasMyVote flag.
 */
using System;
using System.Collections.Generic;

namespace Zendelix.Dto
{
    public class ListItemDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Nullable, unlike the string Id, so an item without a local number carries null.
        /// </summary>
        public int? LocalId { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The counters are long, which matches the long parameter of
        /// NumberExtensions.FormatNumber.
        /// </summary>
        public long Comments { get; set; }
        public long Views { get; set; }
        public long Remixes { get; set; }
        public long Votes { get; set; }
        public string Url { get; set; }
        public List<TagDto> Tags { get; set; }
        public DateTime CreatedAt { get; set; }
        public UserDto CreatedBy { get; set; }
        public SongDto InspiredBySong { get; set; }
        public SongDto InspiredByRootSong { get; set; }
        public UserDto InspiredByUser { get; set; }
        public DateTime? InspiredBySongDate { get; set; }
        public Instruments Instruments { get; set; }
        public TrackDto Main { get; set; }
        public bool HasMyVote { get; set; }
    }
}
