/*
 * Abstract base for sequencer tracks that holds the time signature, MIDI channel and instrument,
 * an optional mute flag and a volume, and derives bar length and per-128th timing from the
 * signature. Volume changes raise VolumeChanged, and UnbindEvents detaches every subscriber of
 * both events.
 */
using System;

namespace Zendelix.Sequencer
{
    public abstract class BaseTrack : BaseEntity
    {
        public const byte LatestTypeVersion = 1;

        #region Signature

        public int Numerator { get; set; }

        public int Denumerator { get; set; }

        #endregion
        
        public byte Channel { get; set; }

        public byte Instrument { get; set; }

        public bool? IsMuted { get; set; }

        float _volume;
        
        public float Volume
        {
            get
            {
                return _volume;
            }

            set
            {
                // Values within 0.0001 of the current one are ignored, so near-equal writes
                // neither store the value nor raise VolumeChanged.
                if (Math.Abs(_volume - value) > 0.0001f)
                {
                    _volume = value;

                    OnVolumeChanged(EventArgs.Empty);
                }
            }
        }

        public float BarLengthInBeats
        {
            get
            {
                // Beats are counted in quarter notes: 6/8 gives 6 / (8 / 4) = 3, and 4/4 gives 4.
                return Numerator / ((float)Denumerator / 4);
            }
        }

        public int BarWidthIn128th
        {
            get
            {
                return Numerator * Denumerator.To128th();
            }
        }

        protected BaseTrack() : this(4, 4) { }

        protected BaseTrack(int numerator, int denumerator)
        {
            this.Numerator = numerator;
            this.Denumerator = denumerator;

            TypeVersion = LatestTypeVersion;

            // Because _volume starts at 0, this write passes the threshold and raises
            // VolumeChanged, though nothing can be subscribed yet inside the constructor.
            this.Volume = 0.8f;
        }

        protected virtual void OnStateChanged(EventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        public event EventHandler<EventArgs> StateChanged;

        protected virtual void OnVolumeChanged(EventArgs e)
        {
            if (VolumeChanged != null)
            {
                VolumeChanged(this, e);
            }
        }

        public event EventHandler<EventArgs> VolumeChanged;

        public float Get128thDuration(int tempo)
        {
            // The denominator terms cancel, so the result is tempo / 32 for any non-zero
            // denominator: a tempo of 120 gives 3.75 in both 4/4 and 6/8.
            return (float)tempo / (128f / Denumerator) / ((float)Denumerator / 4);
        }

        internal virtual void UnbindEvents()
        {
            StateChanged = null;

            VolumeChanged = null;
        }
    }
}
