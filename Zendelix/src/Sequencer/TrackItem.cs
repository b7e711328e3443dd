/*
 * TrackItem holds a type, octave, duration, repeat count and formula, and tracks whether any of
 * them except the formula has been edited. Each tracked setter that changes its value sets
 * IsDirty, and IsDirty raises StateChanged only when the flag itself flips. Reset clears the flag
 * without any notification. Copy produces a clean duplicate.
 */
using System;

namespace Zendelix.Sequencer {
    public class TrackItem {

        private bool _isDirty;
        private TrackItemType _type;
        private int _octave;
        private int _duration;
        private int _repeats;

        public event EventHandler<EventArgs> StateChanged;

        /// <summary>
        /// While already dirty, further edits raise nothing more.
        /// </summary>
        public bool IsDirty {
            get {
                return _isDirty;
            }
            set {
                if (_isDirty != value) {
                    _isDirty = value;
                    if (StateChanged != null) {
                        StateChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public int[] Formula { get; set; }

        public TrackItemType Type {
            get {
                return _type;
            }
            set {
                if (_type != value) {
                    _type = value;
                    IsDirty = true;
                }
            }
        }

        public int Octave {
            get {
                return _octave;
            }
            set {
                if (_octave != value) {
                    _octave = value;
                    IsDirty = true;
                }
            }
        }

        public int Duration {
            get {
                return _duration;
            }
            set {
                if (_duration != value) {
                    _duration = value;
                    IsDirty = true;
                }
            }
        }

        public int Repeats {
            get {
                return _repeats;
            }
            set {
                if (_repeats != value) {
                    _repeats = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Writes the field directly, so no StateChanged is raised.
        /// </summary>
        public void Reset() {
            _isDirty = false;
        }

        /// <summary>
        /// The setters mark the fresh copy dirty, and the last step clears it, so the copy starts
        /// clean. Formula is not carried over.
        /// </summary>
        public TrackItem Copy() {
            var copy = new TrackItem();
            copy.Octave = Octave;
            copy.Repeats = Repeats;
            copy.Duration = Duration;
            copy.Type = Type;
            copy.IsDirty = false;
            return copy;
        }

        public string DurationRepeats {
            get {
                // Duration 16 with 3 repeats reads "16x3".
                return string.Format("{0}x{1}", Duration, Repeats);
            }
        }
    }
}
