/*
 * Abstract base for playback, holding the current track and song, loop and reverb state, and the
 * events that listeners subscribe to. Subclasses supply the sound engine: note on and off, song
 * playback, pause and stop, MP3 encoding, space checks and bank download. A TimeNotePlayer built
 * in the constructor handles note-level previews; it calls back into NotePlayed, which routes
 * notes to the abstract NoteOn and NoteOff, and its state changes are copied into State. PlayStyle
 * picks between that note player and a temporary one-section song, depending on the preview mode
 * in Settings. Prepare is the step that checks space and fetches the bank file when HasBankFile is
 * false.
 */
using System;
using System.Threading.Tasks;
using Zendelix.Midi;
using Zendelix.Sequencer;

namespace Zendelix.Services
{
    public abstract class Player
    {
        #region Constants
        protected const long Sf2Size = 38018086;

        /// <summary>
        /// Created once in the constructor with this player as its owner; PlayStyle hands it a
        /// track, section and chord when previews use the note player.
        /// </summary>
        protected TimeNotePlayer _timeNotePlayer;
        /// <summary>
        /// Set by InitMode and reset to false by PlayStyle; this class only writes it.
        /// </summary>
        protected bool _isSongMode;

        public const int DefaultTempo = 120;
        #endregion

        #region Vars

        #region Abstract
        public abstract double Position { get; }

        public abstract void LoopChanged();

        public abstract Task PlayTrack(Track track, Section section);
        public abstract Task PlaySong(Song song);

        public abstract Task<string> EncodeMP3(Song song, string outputFile = null);

        public abstract Task Pause(bool toggle);

        public abstract void ReInit();
        public abstract void Preload(Track track);

        protected abstract void CheckAvailableSpace();

        public abstract string BankPath { get; set; }
        public abstract bool HasBankFile { get; }

        protected abstract Task DownloadSF2(string dst);

        public abstract void NoteOn(int channel, int note, int velocity);
        public abstract void NoteOff(int channel, int note);

        public abstract void NoteOnOff(int channel, int note, int velocity, uint dateOn, uint dateOff);

        public abstract void StartPlayer(bool hasTicker = true);
        public abstract Task Stop();
        public abstract void Init();
        #endregion

        internal MidiService MidiService { get; set; }
        internal Settings Settings { get; set; }

        public Track Track { get; protected set; }
        public Song Song { get; protected set; }

        public virtual bool HasDefaultSequencer { get; set; }

        bool _isLoop = true;

        /// <summary>
        /// Starts as true; the setter calls LoopChanged only when the value really changes, so
        /// assigning the same value twice does not notify the subclass again.
        /// </summary>
        public virtual bool IsLoop
        {
            get { return _isLoop; }
            set
            {
                if (_isLoop != value)
                {
                    _isLoop = value;
                    LoopChanged();
                }
            }
        }

        public int Length { get; protected set; }

        int _reverb;
        /// <summary>
        /// Raises ReverbChanged only on a real change; the constructor keeps it in step with
        /// Settings.ReverbLevel.
        /// </summary>
        internal int Reverb
        {
            get { return _reverb; }
            set
            {
                if (_reverb != value)
                {
                    _reverb = value;
                    OnReverbChanged(EventArgs.Empty);
                }
            }
        }

        internal bool MetronomePlaying { get; set; }

        #endregion

        /// <summary>
        /// Reverb is seeded from settings before the handler is attached, and the handler re-reads
        /// ReverbLevel each time GlobalChangesApplied fires. Because _reverb starts at 0, a
        /// settings level of 0 raises no ReverbChanged here.
        /// </summary>
        public Player(MidiService midiService, Settings settings)
        {
            Settings = settings;
            MidiService = midiService;

            Reverb = settings.ReverbLevel;
            settings.GlobalChangesApplied += (o, e) =>
            {
                Reverb = settings.ReverbLevel;
            };

            _timeNotePlayer = new TimeNotePlayer(this);
            // StateChanged is assigned with = rather than +=, so this player's handler replaces
            // any delegate already set on the note player.
            _timeNotePlayer.NotePlayed += NotePlayed;
            _timeNotePlayer.StateChanged = TimeNotePlayerStateChanged;
        }

        public void InitMode(bool isSong)
        {
            _isSongMode = isSong;
        }

        private void NotePlayed(int note, int code, int velocity)
        {
            // Drumset tracks are sent to channel 9 and every other track type to channel 0; code
            // 144 becomes NoteOn, and any other code becomes NoteOff with the velocity dropped.
            var channel = _timeNotePlayer.Track.Type == TrackType.Drumset ? 9 : 0;
            if (code == 144)
            {
                NoteOn(channel, note, velocity);
            }
            else
            {
                NoteOff(channel, note);
            }
        }

        /// <summary>
        /// Writes _state directly instead of going through State, so a Stopped state from the note
        /// player does not reset song or track time, and StateChanged fires even when the value is
        /// unchanged.
        /// </summary>
        void TimeNotePlayerStateChanged(PlayerState state)
        {
            _state = state;
            OnStateChanged(EventArgs.Empty);
        }

        /// <summary>
        /// In NotePlayer preview mode the note player plays the chord directly; otherwise a
        /// temporary song is built and played through the subclass's PlaySong.
        /// </summary>
        public async Task PlayStyle(Track track, Section section, EventChord chord)
        {
            _isSongMode = false;

            if (Settings.TrackPreviewMode == TrackPreviewMode.NotePlayer)
            {
                _timeNotePlayer.Track = track;
                _timeNotePlayer.Section = section;
                _timeNotePlayer.EventChord = chord;
                _timeNotePlayer.Play();
            }
            else
            {
                var song = PrepareSongToPlayStyle(track, section, chord);

                // Copies song time back into the track's _time backing field rather than through
                // its Time property.
                song.PlayerSettings.TimeChanged += (o, e) =>
                {
                    track.PlayerSettings._time = song.PlayerSettings.Time;
                };
                // Removing before adding means repeated previews of the same track leave exactly
                // one HandleTrackTimeChanged subscription instead of stacking duplicates.
                track.PlayerSettings.TimeChanged -= HandleTrackTimeChanged;
                track.PlayerSettings.TimeChanged += HandleTrackTimeChanged;

                await PlaySong(song);
            }
        }

        /// <summary>
        /// Moves the playing song to the track's time minus 0.01, clamped at 0; for example, a
        /// track time of 2.5 gives 2.49 and a time of 0.005 gives 0. Nothing happens when no Song
        /// is set.
        /// </summary>
        void HandleTrackTimeChanged(object sender, EventArgs e)
        {
            if (Song != null)
            {
                Song.PlayerSettings.Time = Math.Max((sender as Track).PlayerSettings.Time - 0.01, 0);
            }
        }

        PlayerState _state;

        public PlayerState State
        {
            get
            {
                return _state;
            }
            set
            {
                // An equal value returns early, so StateChanged is not raised and no time is
                // reset.
                if (_state == value)
                {
                    return;
                }

                _state = value;

                // Stopping rewinds the Song when one is set, and otherwise the Track, so the next
                // play starts at 0.
                if (value == PlayerState.Stopped)
                {
                    if (Song != null)
                    {
                        Song.PlayerSettings.Time = 0;
                    }
                    else if (Track != null)
                    {
                        Track.PlayerSettings.Time = 0;
                    }
                }
                OnStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Prepare song to playing of chord
        /// </summary>
        public static Song PrepareSongToPlayStyle(Track track, Section section, EventChord chord, bool recalculateChannels = true)
        {
            // The temporary song takes the track's instrument, is flagged Temp, and starts at the
            // track's current time so a preview resumes where the track left off.
            var song = new Song();
            song.Solo.Instrument = track.Instrument;
            song.PlayerSettings.Temp = true;
            song.PlayerSettings.Time = track.PlayerSettings.Time;

            // Prepare song
            song.Main.Numerator = track.Numerator;
            song.Main.Denumerator = track.Denumerator;
            song.Main.Tempo = track.Tempo;
            song.Main.Sections[0].Type = section.Type;
            song.Main.Sections[0].Bars = section.Bars;

            // Adds one event per bar, each starting at 0 and one bar wide, so the chord is held
            // across every bar; a 4-bar section gets events in bars 0 to 3.
            for (var i = 0; i < song.Main.Sections[0].Bars; i++)
            {
                song.Main.Sections[0].AddEvent(new Event(0, section.BarWidthIn128th(track), i)
                {
                    Chord = chord
                });
            }

            // Prepare track

            var s = track.Copy();
            // Plays a copy of the track that holds only a copy of the chosen section, so the
            // caller's track and its other sections stay unchanged.
            s.Sections.Clear();
            s.Sections.Add(section.Copy());
            song.AddOrReplaceAccompaniment(s, recalculateChannels: recalculateChannels);

            return song;
        }

        /// <summary>
        /// StartPlayer(false) starts the player without a ticker. The root is octaveOffset times
        /// 12, so octave 4 gives note 48. Each chord note starts 20 units after the one before, so
        /// three notes sound at 0, 20 and 40 and each ends duration units after its own start.
        /// </summary>
        public void PlayChord(GuitarChordsService.GuitarChordDescriptor chord, int channel, int velocity, uint duration, int octaveOffset = Sf2ChannelWorker.DefaultOctave)
        {
            StartPlayer(false);

            var root = octaveOffset * 12;

            uint arpegio = 0;

            foreach (var chordNote in chord.Notes)
            {
                // Kill with default velocity
                NoteOnOff(channel, root + chordNote, velocity, arpegio, arpegio + duration);
                arpegio += 20;
            }
        }

        /// <summary>
        /// Unlike the guitar overload, all formula notes start at 0 and end at duration, so the
        /// chord sounds as a block.
        /// </summary>
        public void PlayChord(EventChord chord, int channel, int velocity, uint duration, int octaveOffset = Sf2ChannelWorker.DefaultOctave)
        {
            StartPlayer(false);

            var root = octaveOffset * 12;

            foreach (var chordNote in chord.Formula)
            {
                NoteOnOff(channel, root + chordNote, velocity, 0, duration);
            }
        }

        #region Events and Event dispatch methods

        public event TickHandler Tick;
        /// <summary>
        /// Writes the song's _time backing field before raising Tick, so subscribers that read the
        /// song's time get the new value.
        /// </summary>
        internal void OnTick(double time)
        {
            if (Song != null)
            {
                Song.PlayerSettings._time = time;
            }

            if (Tick != null)
            {
                Tick(time);
            }
        }

        public event EventHandler<PlayerInitProgressEventArgs> InitProgress;
        protected internal virtual void OnInitProgress(PlayerInitProgressEventArgs e)
        {
            if (InitProgress != null)
            {
                InitProgress(this, e);
            }
        }

        /// <summary>
        /// Raised both by the State setter and by TimeNotePlayerStateChanged.
        /// </summary>
        public event EventHandler<EventArgs> StateChanged;
        protected virtual void OnStateChanged(EventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        public event EventHandler<EventArgs> ReverbChanged;
        protected virtual void OnReverbChanged(EventArgs e)
        {
            if (ReverbChanged != null)
            {
                ReverbChanged(this, e);
            }
        }

        public event EventHandler<EventArgs> Restarted;
        protected virtual void OnRestarted(EventArgs e)
        {
            if (Restarted != null)
            {
                Restarted(this, e);
            }
        }

        public event EventHandler<TrackItemChangedEventArgs> TrackItemChanged;
        public virtual void OnTrackItemChanged(TrackItemChangedEventArgs e)
        {
            if (TrackItemChanged != null)
            {
                TrackItemChanged(this, e);
            }
        }

        public event TickHandler CountInTick;
        /// <summary>
        /// Turns a fractional tick into a 1-based beat number, floor(tick) plus 1, and raises
        /// CountInTick only when that beat differs by at least 1 from the stored _metronomeTick and
        /// does not pass the numerator. In 4/4, ticks 0.3 and 0.8 both map to beat 1, so only the
        /// first of them fires; tick 1.2 fires beat 2; tick 4.1 gives beat 5 and returns. Nothing
        /// happens without a Song.
        /// </summary>
        protected internal virtual void OnCountInTick(double tick)
        {
            if (Song != null)
            {
                var t1 = Math.Floor(tick);
                var e = t1 + 1;

                if (Math.Abs(Song.PlayerSettings._metronomeTick - e) >= 1)
                {
                    if (e > Song.Main.Numerator)
                    {
                        return;
                    }

                    Song.PlayerSettings._metronomeTick = e;

                    if (CountInTick != null)
                    {
                        CountInTick(e);
                    }
                }
            }
        }

        public event EventHandler<EventArgs> CountInStarted;
        protected virtual void OnCountInStarted(EventArgs e)
        {
            if (CountInStarted != null)
            {
                CountInStarted(this, e);
            }
        }

        public event EventHandler<EventArgs> CountInEnded;
        protected virtual void OnCountInEnded(EventArgs e)
        {
            if (CountInEnded != null)
            {
                CountInEnded(this, e);
            }
        }

        #endregion

        public virtual async Task Prepare()
        {
            // Runs the subclass space check before any download begins.
            CheckAvailableSpace();

            if (!HasBankFile)
            {
                // Only an AggregateException is unwrapped, and its InnerException is rethrown so
                // callers see the underlying error; any other exception passes through unchanged.
                try
                {
                    await DownloadSF2(BankPath);
                }
                catch (AggregateException e)
                {
                    throw e.InnerException;
                }
            }
        }

        /// <summary>
        /// Read once when the type is initialized; the ZENDELIX_SF2_URL environment variable
        /// overrides the built-in address.
        /// </summary>
        protected static readonly Uri UrlToSf2 = new Uri(Environment.GetEnvironmentVariable("ZENDELIX_SF2_URL") ?? "https://sound-content.example/gs.sf2");
    }
}
