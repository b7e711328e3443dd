/*
 * Track is an ordered list of sections, with its time signature (from BaseTrack), tempo, channel,
 * instrument, player settings and metadata. Section reordering goes through RemoveItem and
 * AddItem, so each move raises ItemRemoved and then ItemAdded. The first CopyEvents pastes events
 * drawn from one or more sections into a single destination section. It keeps their bar distances
 * across section boundaries and clears each destination bar before writing to it. Copy duplicates
 * the sections and player settings onto a track with no event subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zendelix.Dto;
using Zendelix.Engine;

namespace Zendelix.Sequencer {

    public class Track: BaseTrack {
        private int? tempo;
        public TrackPlayerSettings PlayerSettings { get; set; }
        /// <summary>
        /// TempoChanged fires only on a real change, null included.
        /// </summary>
        public int? Tempo {
            get { return tempo; }
            set {
                if (tempo != value) {
                    tempo = value;
                    if (TempoChanged != null) {
                        TempoChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        public event EventHandler TempoChanged;

        /// <summary>
        /// Type is left at its default here, unlike in the other constructor, which in turn does
        /// not set Volume.
        /// </summary>
        public Track() {
            Volume = 1;
            Sections = new List<Section>();
            Tags = new List<TagDto>();
            PlayerSettings = new TrackPlayerSettings(this);
        }

        public string Name { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public long Votes { get; set; }
        public long Comments { get; set; }
        public long Views { get; set; }
        public bool IsPrivate { get; set; }
        public List<TagDto> Tags { get; set; }
        public UserDto CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public List<Section> Sections { get; set; }

        public PercussionSet? PercussionSet { get; set; }
        /// <summary>
        /// Sums the section bar counts, or gives 0 when Sections is null.
        /// </summary>
        public int Bars {
            get {
                return Sections == null ? 0 : Sections.Sum(t => t.Bars);
            }
        }

        public float LengthInBeats {
            get {
                return Bars * BarLengthInBeats;
            }
        }

        public TrackType Type { get; set; }

        public Track(TrackType type, int numerator, int denumerator)
            : base(numerator, denumerator) {
            Sections = new List<Section>();
            PlayerSettings = new TrackPlayerSettings(this);
            Tags = new List<TagDto>();
            Type = type;
            // A drumset is forced to channel 9 and instrument 1.
            if (type == TrackType.Drumset) {
                Channel = 9;
                Instrument = 1;
            }
        }

        /// <summary>
        /// -1 appends and any other value inserts, throwing when out of range. The sender of
        /// ItemAdded is the section, not the track.
        /// </summary>
        public void AddItem(Section item, int position = -1) {
            if (position == -1) {
                Sections.Add(item);
            } else {
                Sections.Insert(position, item);
            }

            if (ItemAdded != null) {
                ItemAdded(item, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Index 0 is ignored; a larger index is not checked and throws when out of range.
        /// </summary>
        public void MoveUp(int itemIndex) {
            if (itemIndex < 1) {
                return;

            }
            Section stepVariation = Sections[itemIndex];
            RemoveItem(itemIndex);
            AddItem(stepVariation, itemIndex - 1);
        }

        /// <summary>
        /// After removal the list is one shorter, so the target is clamped to its count: with 3
        /// sections, moving 0 to 5 inserts at 2. A target of -1 appends, and other negative values
        /// throw.
        /// </summary>
        public void Move(int itemIndexFrom, int itemIndexTo) {
            if (itemIndexFrom >= Sections.Count) {
                return;
            }

            Section stepVariation = Sections[itemIndexFrom];
            RemoveItem(itemIndexFrom);
            AddItem(stepVariation, Math.Min(Sections.Count, itemIndexTo));
        }

        /// <summary>
        /// The copy is inserted at the original's index, so it sits just before the original. A
        /// section not in this track gives -1, and the copy is appended.
        /// </summary>
        public void CopyAndAdd(Section item) {
            int index = Sections.IndexOf(item);
            Section copy = item.Copy();
            AddItem(copy, index);
        }

        public void MoveDown(int itemIndex) {
            if (itemIndex >= Sections.Count - 1) {
                return;

            }
            Section stepVariation = Sections[itemIndex];
            RemoveItem(itemIndex);
            AddItem(stepVariation, itemIndex + 1);
        }

        public List<Event> CopyEvents(IEnumerable<Event> eventsToCopy, Section startSection, int startBar) {
            var copyingEvents = eventsToCopy.ToList();
            // The key keeps section order first, because a section's bar count is clamped to 500
            // and so stays under the 1000 multiplier. Events found in no section get index -1.
            // Events in the same bar may come out in any order.
            copyingEvents.Sort((a, b) => {
                int left = GetEventSectionIndex(a) * 1000 + a.Bar;
                int right = GetEventSectionIndex(b) * 1000 + b.Bar;
                return left.CompareTo(right);
            });

            // Indices are cached before any destination bar is cleared, because clearing can
            // remove source events from their sections.
            var eventToSectionIndex = new Dictionary<Event, int>();
            foreach (Event e in copyingEvents) {
                eventToSectionIndex[e] = GetEventSectionIndex(e);
            }

            var barClearMap = new Dictionary<int, bool>();
            if (Sections.IndexOf(startSection) < 0) {
                throw new ArgumentException("Invalid StartSection");
            }

            // An empty input gives null rather than an empty list.
            if (!copyingEvents.Any()) {
                return null;
            }

            Event firstEvent = copyingEvents[0];
            int firstEventBar = firstEvent.Bar;
            int firstIndex = GetEventSectionIndex(firstEvent);
            if (firstIndex < 0) {
                throw new ArgumentException("Invalid Section for first item");
            }

            // Example: section 0 has 8 bars, events sit at section 0 bar 6 and section 1 bar 1,
            // and startBar is 10. The first lands on 10. For the second, the loop adds the 2 bars
            // left in section 0 and then bar 1, giving 13.
            int dstIndex = startBar;
            Section section = startSection;
            var newEvents = new List<Event>();
            foreach (Event e in copyingEvents) {
                int eventSectionIndex = eventToSectionIndex[e];
                int i = eventSectionIndex - firstIndex;
                for (int z = 0; z < i; z++) {
                    dstIndex += Sections[firstIndex + z].Bars - firstEventBar;
                    firstEventBar = 0;
                }

                dstIndex += (e.Bar) - firstEventBar;
                // Each destination bar is emptied once, before its first pasted event, so later
                // events for the same bar pile up beside it.
                if (!barClearMap.ContainsKey(dstIndex)) {
                    Event[] eventsToDelete = section.Items.Where(t => t.Bar == dstIndex).ToArray();
                    RemoveEvents(eventsToDelete);
                    barClearMap[dstIndex] = true;
                }

                var ne = e.Copy();
                ne.Bar = dstIndex;
                section.AddEvent(ne);
                newEvents.Add(ne);
                // Growing the bar count goes through the setter, so it stops at 500.
                section.Bars = Math.Max(section.Bars, ne.Bar + 1);
                firstIndex = eventSectionIndex;
                firstEventBar = e.Bar;
            }

            return newEvents;
        }

        /// <summary>
        /// Matching is by reference, since Event does not override Equals; -1 means no section
        /// holds the item.
        /// </summary>
        public int GetEventSectionIndex(Event item) {
            for (int i = 0; i < Sections.Count; i++) {
                if (Sections[i].Items.Contains(item)) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each item is removed from the first section holding it; items found in no section are
        /// skipped.
        /// </summary>
        public void RemoveEvents(IEnumerable<Event> items) {
            foreach (Event item in items) {
                Section section = Sections.FirstOrDefault(s => s.Items.Contains(item));
                if (section != null) {
                    section.RemoveEvent(item);
                }
            }
        }

        /// <summary>
        /// The sender of ItemRemoved is the removed section.
        /// </summary>
        public void RemoveItem(int position) {
            Section section = Sections[position];
            Sections.RemoveAt(position);
            if (ItemRemoved != null) {
                ItemRemoved(section, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> ItemAdded;
        public event EventHandler<EventArgs> ItemRemoved;
        public event EventHandler<EventArgs> ItemsReloaded;

        public void CopyEvents(Event fromStart, Event fromEnd, Section toSection, int bar) {
        }

        /// <summary>
        /// Drops every subscriber of this track's events after the base class drops its own.
        /// </summary>
        internal override void UnbindEvents() {
            base.UnbindEvents();

            ItemAdded = null;
            ItemRemoved = null;
            ItemsReloaded = null;
            TempoChanged = null;
        }

        public virtual Track Copy() {
            var copy = new Track();
            // Clears any handlers attached during construction, so the assignments below, Tempo
            // included, raise no events.
            copy.UnbindEvents();
            copy.Numerator = Numerator;
            copy.Denumerator = Denumerator;
            copy.Channel = Channel;
            copy.Volume = Volume;
            copy.Tempo = Tempo;
            copy.Name = Name;
            copy.Url = Url;
            copy.Description = Description;
            copy.Votes = Votes;
            copy.Comments = Comments;
            copy.Views = Views;
            copy.IsPrivate = IsPrivate;
            copy.CreatedBy = CreatedBy;
            copy.CreatedAt = CreatedAt;
            copy.PercussionSet = PercussionSet;
            copy.Type = Type;
            copy.Instrument = Instrument;
            // The settings are copied against the new track rather than shared.
            copy.PlayerSettings = PlayerSettings.Copy(copy);
            if (Tags != null) {
                copy.Tags = new List<TagDto>(Tags);
            }

            // Sections are duplicated through Section.Copy, while CreatedBy and the TagDto objects
            // stay shared.
            var newSections = new List<Section>(Sections.Count);
            for (int i = 0; i < Sections.Count; i++) {
                newSections.Insert(i, Sections[i].Copy());
            }

            copy.Sections = newSections;
            return copy;
        }
    }
}
