/*
 * Event is one timed entry of a section: a bar index, a start offset and a duration counted in
 * 128th-note units (WHOLE is 128), a velocity and text, plus optional bass, behavior, note,
 * octave, chord and type values. The setters for Bass, Behavior, Note, Octave, Chord and Type
 * raise Changed only when the stored value actually differs. Bar, Start, Duration, Velocity and
 * Text are plain properties and notify nobody. Copy builds a detached duplicate whose chord is
 * copied through EventChord.Copy.
 */
using System;

namespace Zendelix.Sequencer {
    public class Event {
        /// <summary>
        /// Lengths in 128th units, each half of the one before; QuarterNoteInt is the same value as
        /// QUOTER.
        /// </summary>
        public const int WHOLE = 128;
        public const int HALF = 64;
        public const int QUOTER = 32;
        public const int EIGHTH = 16;
        public const int SIXTEENTH = 8;
        public const int QuarterNoteInt = QUOTER;

        /// <summary>
        /// Start is an offset inside the bar, which Section.CopyEvents wraps into a later bar once
        /// it reaches the bar width.
        /// </summary>
        public int Bar { get; set; }
        public int Start { get; set; }
        public int Duration { get; set; }
        public int Velocity { get; set; }
        public string Text { get; set; }

        public event EventHandler<EventArgs> Changed;

        private bool? _bass;
        private BehaviorType? _behaviorType;
        private int? _note;
        private int? _octave;
        private EventChord _chord;
        private EventType _type;

        public bool? Bass {
            get {
                return _bass;
            }
            set {
                // Assigning the value already held raises nothing, including null over null.
                if (_bass != value) {
                    _bass = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }
        public BehaviorType? Behavior {
            get {
                return _behaviorType;
            }
            set {
                if (_behaviorType != value) {
                    _behaviorType = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }
        public int? Note {
            get {
                return _note;
            }
            set {
                if (_note != value) {
                    _note = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }
        public int? Octave {
            get {
                return _octave;
            }
            set {
                if (_octave != value) {
                    _octave = value;
                    OnChanged(EventArgs.Empty);

                }
            }
        }
        public EventChord Chord {
            get {
                return _chord;
            }
            set {
                if (_chord != value) {
                    _chord = value;
                    OnChanged(EventArgs.Empty);

                }
            }
        }
        public EventType Type {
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
        /// With no subscribers this does nothing.
        /// </summary>
        protected void OnChanged(EventArgs e) {
            if (Changed != null) {
                Changed(this, e);
            }
        }

        public Event() {
        }

        /// <summary>
        /// Velocity stays 0 and every nullable field stays null until set.
        /// </summary>
        public Event(int start, int duration, int bar = 0) {
            Start = start;
            Duration = duration;
            Bar = bar;
        }

        /// <summary>
        /// Setters on the fresh instance fire Changed with no subscribers attached, so copying
        /// notifies no one, and the source's handlers are not carried over.
        /// </summary>
        public Event Copy() {
            var e = new Event();
            e.Bar = Bar;
            e.Start = Start;
            e.Duration = Duration;
            e.Velocity = Velocity;
            e.Text = Text;
            e.Bass = Bass;
            e.Behavior = Behavior;
            e.Note = Note;
            e.Octave = Octave;
            e.Type = Type;
            // A null chord stays null on the copy; any other chord is copied rather than shared.
            if (Chord != null) {
                e.Chord = Chord.Copy();
            }

            return e;
        }

        public override string ToString() {
            return string.Format("{0}: [{1}:{2}], {3}", Bar, Start, Duration, Type);
        }
    }
}
