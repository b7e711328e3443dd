/*
 * Section holds a track section's events, kept sorted by bar and then by start, with a bar count
 * clamped to 1..500 and an optional time signature. Every add or remove changes Items, re-sorts
 * it, and then raises ItemsAdded or ItemsRemoved carrying the affected events. Type and Bars raise
 * Changed. CopyEvents pastes a group of events at a new bar and start, shifting notes and octaves
 * and wrapping starts past the bar width. It replaces events already in the same slot and grows
 * Bars to fit. Copy duplicates every event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zendelix.Engine;

namespace Zendelix.Sequencer {

    public class Section {
        private SectionType _type;
        private int _bars;
        public int? Numerator { get; set; }
        public int? Denumerator { get; set; }
        public List<Event> Items { get; set; }

        public SectionType Type {
            get {
                return _type;
            }
            set {
                if (_type != value) {
                    _type = value;
                    OnChanged(EventArgs.Empty);

                }
            }
        }

        /// <summary>
        /// A new Section holds 0 bars until this is set.
        /// </summary>
        public int Bars {
            get {
                return _bars;
            }
            // Clamping runs after the change check: setting 600 stores 500 and setting 0 stores 1,
            // and Changed is raised even when the clamp leaves the old value in place.
            set {
                if (_bars != value) {
                    _bars = value;

                    if (_bars > 500) {
                        _bars = 500;

                    }
                    if (_bars < 1) {
                        _bars = 1;

                    }
                    OnChanged(EventArgs.Empty);

                }
            }
        }
        public Section()
            : this(null, null) {
        }

        public Section(int? numerator, int? denumerator) {
            Items = new List<Event>();
            Numerator = numerator;
            Denumerator = denumerator;
        }

        /// <summary>
        /// The list is sorted before ItemsAdded fires, so handlers see the new event in order; the
        /// same instance can be added more than once.
        /// </summary>
        public void AddEvent(Event e) {
            Items.Add(e);
            SortItems();
            List<Event> list = new List<Event>();
            list.Add(e);
            if (ItemsAdded != null) {
                ItemsAdded(this, new EventsEventArgs(list));
            }
        }

        /// <summary>
        /// The event args wrap the caller's list itself, not a copy.
        /// </summary>
        public void AddEvents(IList<Event> list) {
            foreach (Event e in list) {
                Items.Add(e);
                SortItems();
            }

            if (ItemsAdded != null) {
                ItemsAdded(this, new EventsEventArgs(list));
            }
        }

        /// <summary>
        /// Start becomes the end of the last-sorted event in the item's bar plus the delta: last
        /// event Start 32, Duration 16, delta 8 gives 56. With an empty bar, Start is just the
        /// delta. The item's Bar is not changed.
        /// </summary>
        public void AddToTail(Event item, int deltaFromLast = 0) {
            Event lastEvent = Items.LastOrDefault(t => t.Bar == item.Bar);
            int startTime = deltaFromLast;
            if (lastEvent != null) {
                startTime += lastEvent.Start + lastEvent.Duration;
            }

            item.Start = startTime;
            Items.Add(item);
            SortItems();
            List<Event> list = new List<Event>();
            list.Add(item);
            if (ItemsAdded != null) {
                ItemsAdded(this, new EventsEventArgs(list));
            }
        }

        internal void SortItems() {
            // List.Sort is not stable, so events with equal bar and start may swap places.
            Items.Sort((a, b) => {
                int barComparison = a.Bar.CompareTo(b.Bar);
                return (barComparison != 0) ? barComparison : a.Start.CompareTo(b.Start);
            });
        }

        public void RemoveEvent(Event e) {
            // Event does not override Equals, so this matches by reference and removes every
            // occurrence of that instance; ItemsRemoved fires even when nothing matched.
            List<Event> list = Items.Where(item => item.Equals(e)).ToList();

            foreach (Event item in list) {
                Items.Remove(item);
                SortItems();
            }

            if (ItemsRemoved != null) {
                ItemsRemoved(this, new EventsEventArgs(list));
            }
        }

        /// <summary>
        /// Events not in Items are skipped by Remove but are still reported in ItemsRemoved.
        /// </summary>
        public void RemoveEvents(IList<Event> removing) {
            foreach (Event e in removing) {
                Items.Remove(e);
                SortItems();
            }
            if (ItemsRemoved != null) {
                ItemsRemoved(this, new EventsEventArgs(removing));
            }
        }

        public void RemoveAll() {
            // The snapshot is needed because RemoveEvents enumerates its argument while removing
            // from Items, and enumerating a list while changing it throws.
            var removing = new List<Event>(Items);
            RemoveEvents(removing);
        }

        /// <summary>
        /// With false the raw enum array is returned; with true SectionStart and SectionEnd are
        /// left out.
        /// </summary>
        public static IEnumerable GetSectionTypes(bool isSongTypes) {
            Array values = Enum.GetValues(typeof(SectionType));
            if (!isSongTypes) {
                return values;
            } else {
                var res = new List<SectionType>();
                foreach (SectionType item in values) {
                    if (item == SectionType.SectionStart) {
                        continue;
                    }

                    if (item == SectionType.SectionEnd) {
                        continue;
                    }

                    res.Add(item);
                }

                return res;
            }
        }

        /// <summary>
        /// Uses the track's time signature, not this section's own Numerator and Denumerator.
        /// </summary>
        public int BarWidthIn128th(BaseTrack track) {
            return track.Numerator * NumberExtensions.To128th(track.Denumerator);
        }

        public event EventHandler<EventsEventArgs> ItemsAdded;
        public event EventHandler<EventsEventArgs> ItemsRemoved;
        public event EventHandler<EventArgs> ItemsReloaded;


        public event EventHandler<EventArgs> Changed;

        protected void OnChanged(EventArgs e) {
            if (Changed != null) {
                // Always passes EventArgs.Empty, whatever e was given.
                Changed(this, EventArgs.Empty);

            }
        }

        /// <summary>
        /// Events are duplicated through Event.Copy, so edits to the copy never reach this section;
        /// subscribers are not carried over.
        /// </summary>
        public Section Copy() {
            var copy = new Section();
            copy.Numerator = Numerator;
            copy.Denumerator = Denumerator;
            copy.Type = Type;
            copy.Bars = Bars;

            List<Event> newItems = new List<Event>(Items.Count);
            for (int i = 0; i < Items.Count; i++) {
                newItems.Insert(i, Items[i].Copy());
            }

            copy.Items = newItems;
            copy.SortItems();
            return copy;
        }

        /// <summary>
        /// Example: events at (bar 2, start 16) and (bar 3, start 0) pasted at bar 5, start 32 give
        /// fromBar 2 and fromStart 0, so they land at (5, 48) and (6, 32). Both minimums are taken
        /// independently across all events.
        /// </summary>
        public void CopyEvents(Track track, IList<Event> events, int bar, int start, int? startOctave = null, int? startNote = null) {
            if (events.Count == 0) {
                return;
            }

            int fromBar = events.Min(t => t.Bar);
            int fromStart = events.Min(t => t.Start);

            // When startOctave or startNote is given, every event must have that value, because
            // .Value on a null throws.
            int? fromOctave = startOctave == null ? null : (int?)events.Min(t => t.Octave.Value);
            int? fromNote = startNote == null ? null : (int?)events.Min(t => t.Note.Value);

            int sectionWidth128 = BarWidthIn128th(track);

            var newEvents = new List<Event>();

            foreach (Event e in events) {
                Event ne = e.Copy();
                ne.Bar = Math.Max(0, ne.Bar - fromBar + bar);

                if (fromNote != null) {
                    ne.Note = Math.Max(0, ne.Note.GetValueOrDefault() - (int)fromNote + (int)startNote);
                }

                if (fromOctave != null) {
                    ne.Octave = Math.Max(0, ne.Octave.GetValueOrDefault() - (int)fromOctave + (int)startOctave);
                }

                ne.Start = Math.Max(0, ne.Start - fromStart + start);
                // With a bar width of 128, a shifted start of 140 moves one bar on and becomes 12.
                if (ne.Start >= sectionWidth128) {
                    ne.Bar = ne.Bar + (ne.Start / sectionWidth128);
                    ne.Start = ne.Start % sectionWidth128;
                }

                // Existing events in the same bar, start, octave and note are dropped directly,
                // without ItemsRemoved; the pasted events are not in Items yet, so they never
                // remove each other.
                Items.RemoveAll(t => t.Bar == ne.Bar && t.Start == ne.Start && NullableExtension.Compare(t.Octave, ne.Octave) == 0 && NullableExtension.Compare(t.Note, ne.Note) == 0);
                newEvents.Add(ne);
            }

            // The new bar numbers already include the bar offset: the section grows to the last
            // pasted bar.
            Bars = Math.Max(newEvents.Max(t => t.Bar) + 1, Bars);
            // One ItemsAdded is raised for the whole pasted group.
            AddEvents(newEvents);
        }

        #region Object Members

        public override string ToString() {
            return string.Format("{0} ({1})", Type, Items.Count);
        }

        #endregion
    }

    /// <summary>
    /// Keeps the list it is given as is.
    /// </summary>
    public class EventsEventArgs: EventArgs {
        public IList<Event> Events { get; private set; }

        public EventsEventArgs(IList<Event> mevent) {
            Events = mevent;
        }
    }
}
