/*
 * Plays one track section as timed MIDI note events and records live key presses. Play loads bar
 * 0's events into a queue and starts a 50 ms System.Timers timer; each tick turns elapsed uptime,
 * minus paused time, into milliseconds, reports bar progress to the Player, reloads the queue when
 * a new bar starts and raises NotePlayed for every due event, then stops or loops at Duration.
 * Recording stamps NoteOn and NoteOff with milliseconds since StartRecording; GetOrderedNotes uses
 * those only when Track or Section is missing. Ticks run on a pool thread, so NotePlayed and
 * StateChanged handlers do too.
 */
using System;
using System.Timers;
using Zendelix.Midi;
using Zendelix.Sequencer;
using System.Linq;
using System.Collections.Generic;
using Android.OS;
using Zendelix.Dto;

namespace Zendelix.Services
{
    public class TimeNotePlayer : IDisposable
    {
        public delegate void NotePlayerEventHandler(int note, int code, int velocity);
        public event NotePlayerEventHandler NotePlayed;

        public Track Track { get; set; }
        public int Tempo
        {
            get
            {
                // A track without a tempo plays at 120.
                return Track.Tempo ?? 120;
            }
        }
        public Section Section { get; set; }
        public EventChord EventChord { get; set; }

        public Player Player
        {
            get { return wPlayer == null ? null : wPlayer.Target as Player; }
            // Held weakly, so this object does not keep the Player alive; once the Player is
            // collected the getter returns null.
            set { wPlayer = new WeakReference(value); }
        }

        public double Duration
        {
            get
            {
                // Milliseconds per 128th note with a quarter-note beat: at 120 this is 500 ms per
                // beat * 4 / 128 = 15.625 ms, so a bar 128 units wide lasts 2000 ms.
                var Time32 = 60.0 / Tempo * 1000.0 * 4.0 / 128.0;
                return Section.Bars * Track.BarWidthIn128th * Time32;
            }
        }

        public Action<PlayerState> StateChanged { get; set; }

        WeakReference wPlayer;

        public bool IsRecording
        {
            get { return _isRecording; }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
        }

        public bool HasNotes
        {
            get { return _recordedNotes.Count > 0; }
        }

        public IEnumerable<MidiEventDto> OrderedNotes
        {
            get { return GetOrderedNotes(); }
        }

        bool _isRecording = false;
        bool _isPlaying = false;

        double _pauseTime = 0.0;
        double _pauseOffset = 0.0;

        double _startTime = 0.0;
        double _endTime = 0.0;

        List<MidiEventDto> _recordedNotes = new List<MidiEventDto>();
        Queue<MidiEventDto> _playQueue = new Queue<MidiEventDto>();

        int _currBar = 0;

        Timer _playTimer;

        public double CurrentTime
        {
            get
            {
                // Android uptime in seconds; it does not advance during deep sleep.
                return SystemClock.UptimeMillis() / 1000.0;
            }
        }

        public TimeNotePlayer(Player player)
        {
            this.Player = player;

            _playTimer = new Timer(50.0);
            _playTimer.Elapsed += PlayTimerTick;
        }

        public void StartRecording()
        {
            _startTime = CurrentTime;
            _isRecording = true;
        }

        public void StopRecording()
        {
            _endTime = CurrentTime;
            _isRecording = false;
        }

        public IEnumerable<MidiEventDto> GetOrderedNotes(int bar = -1)
        {
            if (Track != null && Section != null)
            {
                // A bar of 0 or more selects only that bar; the default of -1 selects every item
                // with a non-negative bar.
                return Section.Items.Where(i => bar >= 0 ? i.Bar == bar : i.Bar >= 0).SelectMany(e =>
                {
                    var Time32 = 60.0 / (Tempo) * 1000.0 * 4.0 / 128.0;

                    // Times count from the section start: at 15.625 ms per unit, an item in bar 1
                    // starting at 32 in a 128-wide bar begins at (128 + 32) * 15.625 = 2500 ms.
                    double time1 = (e.Bar * Track.BarWidthIn128th + e.Start) * Time32;
                    double time2 = time1 + e.Duration * Time32;

                    var note = 0;

                    // Chord tracks resolve each item's pitch through EventChord; other tracks use
                    // the item's own note.
                    if (Track.Type == TrackType.Chord)
                    {
                        note = MidiService.GetNoteForIndex(e, EventChord);
                    }
                    else
                    {
                        note = e.Note.Value;
                    }

                    var eMidi = new MidiEventDto
                    {
                        Note = note,
                        Time = (int)time1,
                        Velocity = e.Velocity,
                        Code = (int)MidiControlCode.NoteOn
                    };
                    
                    var eMidi2 = new MidiEventDto
                    {
                        Note = note,
                        Time = (int)time2,
                        Velocity = e.Velocity,
                        Code = (int)MidiControlCode.NoteOff
                    };

                    // Every item yields a NoteOn and a matching NoteOff; OrderBy is stable, so
                    // events at equal times keep this order.
                    return new MidiEventDto[] { eMidi, eMidi2 };
                }).OrderBy(n => n.Time);
            }

            // Without a track and section, the recorded notes are played instead.
            return _recordedNotes.OrderBy(n => n.Time);
        }

        public void ClearNotes()
        {
            _recordedNotes.Clear();

            _isRecording = false;
        }

        void PlayPreview(bool isLoop = false)
        {
            _isPlaying = true;

            _startTime = CurrentTime;

            _currBar = 0;

            _pauseOffset = 0.0;
            _pauseTime = 0.0;

            // Only bar 0 is queued here; PlayTimerTick loads later bars as playback reaches them.
            _playQueue = new Queue<MidiEventDto>(GetOrderedNotes(0));

            // When looping, the timer is already running and listeners already know playback is
            // on, so neither is touched.
            if (!isLoop)
            {
                _playTimer.Start();
            }

            if (!isLoop && StateChanged != null)
            {
                StateChanged(PlayerState.Playing);
            }
        }

        void StopPreview(bool isLoop = false)
        {
            // Looping keeps _isPlaying and the timer, so the following PlayPreview continues
            // without a gap.
            if (!isLoop)
            {
                _isPlaying = false;

                _playTimer.Stop();
            }

            _startTime = CurrentTime;

            _currBar = 0;

            _pauseOffset = 0.0;
            _pauseTime = 0.0;

            // Pending NoteOffs are still sent so no note is left sounding; pending NoteOns are
            // dropped.
            CleanQueue();

            Player.OnTick(0);

            if (!isLoop && StateChanged != null)
            {
                StateChanged(PlayerState.Stopped);
            }
        }

        public void Play()
        {
            PlayPreview();
        }

        public void Stop()
        {
            // While the Player reports Playing, stopping is deferred: clearing _isPlaying makes
            // the next tick call StopPreview on the timer thread.
            if (Player.State == PlayerState.Playing)
            {
                _isPlaying = false;
                return;
            }

            StopPreview();
        }

        public void PausePreview(bool state)
        {
            _playTimer.Enabled = !state;

            if (state)
            {
                _pauseTime = CurrentTime;
            }
            else
            {
                // Resuming adds the paused span to the offset subtracted from elapsed time: paused
                // at 10.0 s and resumed at 13.5 s adds 3.5 s.
                _pauseOffset += CurrentTime - _pauseTime;
            }

            if (StateChanged != null)
            {
                StateChanged(state ? PlayerState.Paused : PlayerState.Playing);
            }
        }

        void DisposeTimer()
        {
            if (_playTimer != null)
            {
                _playTimer.Elapsed -= PlayTimerTick;
                _playTimer.Stop();
                _playTimer.Dispose();

                _playTimer = null;
            }
        }

        void PlayTimerTick(object sender, ElapsedEventArgs e)
        {
            // Timer ticks can overlap when a handler runs long; the lock runs them one at a time.
            lock (_playTimer)
            {
                if (_isPlaying)
                {
                    var currTime = (int)((CurrentTime - _startTime - _pauseOffset) * 1000.0);

                    if (currTime >= Duration)
                    {
                        // At the end, a looping player flushes pending NoteOffs and restarts from
                        // bar 0 with the timer still running; otherwise playback stops.
                        StopPreview(Player.IsLoop);

                        if (Player.IsLoop)
                        {
                            PlayPreview(isLoop: true);
                        }

                        return;
                    }

                    var Time32 = 60.0 / (Tempo) * 1000.0 * 4.0 / 128.0;

                    var barWidth = Track.BarWidthIn128th * Time32;

                    // Progress is measured in bars: 3000 ms with 2000 ms bars gives 1.5, which is
                    // reported to the Player as 6 beats in 4/4, and currBar becomes 1.
                    var currProgress = (double)currTime / barWidth;
                    var currProgressAbs = currProgress * Track.BarLengthInBeats;
                    var currBar = (int)Math.Floor(currProgress);

                    if (_isPlaying)
                    {
                        Player.OnTick(currProgressAbs);
                    }

                    if (currBar > _currBar)
                    {
                        _currBar = currBar;

                        // Everything still queued from the previous bar, NoteOns included, is sent
                        // at once before the new bar's events load, so notes whose NoteOff lies
                        // past the bar line end here.
                        CleanQueue(all: true);

                        _playQueue = new Queue<MidiEventDto>(GetOrderedNotes(currBar));
                    }

                    while (_playQueue.Count > 0 && _playQueue.ElementAt(0).Time <= currTime)
                    {
                        var note = _playQueue.Dequeue();
                        
                        if (NotePlayed != null)
                        {
                            // Events without a velocity, such as recorded NoteOffs, are sent at
                            // 127.
                            NotePlayed(note.Note, note.Code, note.Velocity ?? 127);
                        }
                    }
                }
                else
                {
                    // Playback was flagged off, for example by Stop, so the stop completes here.
                    StopPreview();
                }
            }
        }

        void CleanQueue(bool all = false)
        {
            if (_playQueue != null)
            {
                while (_playQueue.Count > 0)
                {
                    var note = _playQueue.Dequeue();

                    // With all false only NoteOffs are sent; with all true every pending event is.
                    if (note.Code == (int)MidiControlCode.NoteOff || all)
                    {
                        if (NotePlayed != null)
                        {
                            NotePlayed(note.Note, note.Code, note.Velocity ?? 127);
                        }
                    }
                }
            }
        }

        public void NoteOn(int note)
        {
            if (_isRecording)
            {
                // Stamped in milliseconds since StartRecording; presses made while not recording
                // are ignored.
                double currTime = CurrentTime - _startTime;

                var newNote = new MidiEventDto
                {
                    Note = note,
                    Time = (int)(currTime * 1000.0),
                    Velocity = 127,
                    Code = (int)MidiControlCode.NoteOn
                };

                _recordedNotes.Add(newNote);
            }
        }

        public void NoteOff(int note)
        {
            if (_isRecording)
            {
                double currTime = CurrentTime - _startTime;

                var newNote = new MidiEventDto
                {
                    Note = note,
                    Time = (int)(currTime * 1000.0),
                    Code = (int)MidiControlCode.NoteOff
                };

                _recordedNotes.Add(newNote);
            }
        }

        public bool ExportToZendelix()
        {
            if (!(_isRecording || _isPlaying))
            {
                return true;
            }

            throw new InvalidOperationException("Can't export when recording or playing.");
        }

        public void Dispose()
        {
            // After Dispose the timer and note lists are gone, so the instance must not be used
            // again.
            this.StateChanged = null;

            this.NotePlayed = null;

            DisposeTimer();

            _recordedNotes = null;
            _playQueue = null;
        }
    }
}
