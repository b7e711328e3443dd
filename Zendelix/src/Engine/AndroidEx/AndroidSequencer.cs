/*
 * Plays music through a native synth engine called via P/Invoke. An engine handle is built from
 * the player's bank path and audio settings. Each play request writes a song or track section to a
 * temporary MIDI file, and a native MIDI player bound to the engine plays it. While it plays, a
 * background ticker polls the player's position every 100 ms and forwards it to the
 * PlatformPlayer, or raises TrackEnded when the position goes backwards. _midiPlayerLock guards
 * the MIDI player handle between the ticker and the code that frees it. MP3 export uses a second
 * engine handle so live playback keeps its own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Media;
using Java.Nio;
using NAudio.Midi;

using Zendelix.Helper;
using Zendelix.Midi;
using Zendelix.Services;

using Encoding = Android.Media.Encoding;
using Environment = Android.OS.Environment;
using Zendelix.Engine;
using Zendelix.Sequencer;

namespace Zendelix.Engine.AndroidEx
{
    public class AndroidSequencer : IDisposable
    {
        /// <summary>
        /// Raised from the ticker's background task, not the caller's thread, when a polled
        /// position is lower than the previous one, meaning the player wrapped around or restarted.
        /// </summary>
        public event EventHandler<EventArgs> TrackEnded;

        public virtual void OnTrackEnded(EventArgs args)
        {
            if (TrackEnded != null)
                TrackEnded(this, args);
        }


        /// <summary>
        /// Returns the result for the first line starting with "Features" (case-insensitive),
        /// checking for "vfp" or "fp" in it; when the file can't be read or has no such line it
        /// returns true.
        /// </summary>
        private static bool HasFPU
        {
            get
            {
                try
                {
                    using (var file = System.IO.File.OpenText("/proc/cpuinfo"))
                    {
                        String line;
                        while ((line = file.ReadLine()) != null)
                        {
                            if (line.StartsWith("Features", StringComparison.CurrentCultureIgnoreCase))
                                return line.Contains("vfp") || line.Contains("fp");
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
                return true;
            }
        }

        /// <summary>
        /// Returns true as soon as a "CPU architecture" value parses above 7 (for example "CPU
        /// architecture: 8") or any line contains "neon". Read errors and files with neither yield
        /// false. This choice sets both the library variant in PreInit and the sample rate in
        /// AutodetectSettings.
        /// </summary>
        private static bool HasNEON
        {
            get
            {
                try
                {
                    using (var file = System.IO.File.OpenText("/proc/cpuinfo"))
                    {
                        String line;
                        while ((line = file.ReadLine()) != null)
                        {
                            if (line.Contains("CPU architecture", StringComparison.InvariantCulture))
                            {
                                // Splitting "CPU architecture: 7" on ":" gives "CPU architecture"
                                // and " 7"; the second part is trimmed and parsed.
                                var array = line.Split(":", StringSplitOptions.None);
                                if (array.Length > 1)
                                {
                                    // A non-numeric value throws FormatException. It is ignored so
                                    // the scan goes on to the "neon" check and the remaining
                                    // lines.
                                    try
                                    {
                                        if (int.Parse(array[1].Trim()) > 7)
                                            return true;
                                    }
                                    catch (FormatException)
                                    {
                                        // Ignore
                                    }
                                }
                            }
                            // Case-sensitive substring match anywhere on the line, so a feature
                            // list containing "neon" is enough.
                            if (line.Contains("neon"))
                                return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
                return false;
            }
        }


        static readonly Uri UrlToSf2 = new Uri("http://cdn.example/gs.sf2");
        const long Sf2Size = 38018086;

        /// <summary>
        /// Must run before any engine call. The NEON or plain native build is chosen here, but the
        /// DllImport attributes below name only "zendelixenginesl", so which build they resolve to
        /// depends on the native loader.
        /// </summary>
        public static void PreInit()
        {
            Java.Lang.JavaSystem.LoadLibrary("mp3lame");
            if (HasNEON)
            {
                Java.Lang.JavaSystem.LoadLibrary("fluidsynthn");
                Java.Lang.JavaSystem.LoadLibrary("zendelixenginesln");
            }
            else
            {
                Java.Lang.JavaSystem.LoadLibrary("fluidsynth");
                Java.Lang.JavaSystem.LoadLibrary("zendelixenginesl");
            }
        }

        #region Engine

        /// <summary>
        /// Every engine entry point takes the handle returned by EngineInit. Calls that start,
        /// stop, reset or free the engine also take the current JNI environment pointer from
        /// Android.Runtime.JNIEnv.Handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern IntPtr EngineInit(IntPtr env, string sf, int sampleRate, int bufferSize, int buffers, int cores);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern IntPtr EngineDelete(IntPtr env, IntPtr player);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EnginePlay(IntPtr env, IntPtr player, bool toggle);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineReset(IntPtr env, IntPtr player);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineTurnOff(IntPtr env, IntPtr player);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineSelectInstrument(IntPtr player, int channel, int bankNumber, int instrument);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineChangeVolume(IntPtr player, int channel, int volume);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineNoteOn(IntPtr player, int channel, int key, int velocity);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineNoteOnOff(IntPtr player, int channel, int key, int velocity, UInt32 dateOn, UInt32 dateOff);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineNoteOff(IntPtr player, int channel, int key);
        /// <summary>
        /// Loads the MIDI file at the given path into a new player handle tied to the engine. This
        /// class frees each handle with EngineDeleteMidiPlayer on the same engine it came from.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern IntPtr EngineCreateMidiPlayer(IntPtr player, string midi);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineDeleteMidiPlayer(IntPtr player, IntPtr midiPlayer);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void MidiPlayerPlay(IntPtr midiPlayer);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void MidiPlayerSetLoop(IntPtr midiPlayer, int loop);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void MidiPlayerStop(IntPtr midiPlayer);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void MidiPlayerEncodeMP3(IntPtr midiPlayer, string input, string output);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void MidiPlayerGeneratePCM(IntPtr midiPlayer, string output);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EngineProcess(IntPtr player);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void MidiPlayerSetTicks(IntPtr midiPlayer, float time);
        /// <summary>
        /// Returns a float position that Position and Ticker reduce modulo the duration from
        /// MidiPlayerGetDuration.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern float MidiPlayerGetTicks(IntPtr midiPlayer);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern float MidiPlayerGetDuration(IntPtr midiPlayer);
        [System.Runtime.InteropServices.DllImport("zendelixenginesl")]
        static extern void EnginePlayBuffer(IntPtr player, IntPtr jniEnv, IntPtr audioTrack);
        #endregion

        Track _lastTrack;
        Song _song;
        Task _ticker;
        Thread _soundTask;
        Thread _processTask;
        CancellationTokenSource _tickerCancelationTokenSource;
        AudioTrack _audioTrack;
        PlatformPlayer _player;
        /// <summary>
        /// Live playback engine, created once by Init and replaced only by ReInit.
        /// </summary>
        private IntPtr _engine = IntPtr.Zero;
        /// <summary>
        /// Separate engine for EncodeMP3, created on the first export and afterwards only reset,
        /// never replaced.
        /// </summary>
        private IntPtr _exportEngine = IntPtr.Zero;
        /// <summary>
        /// Current live MIDI player; zero means nothing is loaded. Reads in Ticker and frees in
        /// StopPlayer and PlayMidi happen under _midiPlayerLock.
        /// </summary>
        private IntPtr _midiPlayer = IntPtr.Zero;
        private readonly object _midiPlayerLock = new object();
        /// <summary>
        /// Duration read when the MIDI player is created; it is the modulus that folds looping
        /// positions back into one pass.
        /// </summary>
        private float _maxTrackLength;
        int _cores;
        long _timestamp;
        bool _isTrackEnded;
        bool _isSlowDevice;
        /// <summary>
        /// Last position seen by Ticker, with -1 meaning none yet. ChangeTime sets it to the seek
        /// target, so a backward seek is not mistaken for the track ending.
        /// </summary>
        double prevNow = -1;


        public AndroidSequencer(PlatformPlayer player)
        {
            _player = player;
        }

        /// <summary>
        /// Creates the engine only while no handle exists, so repeated calls keep the current one.
        /// </summary>
        public void Init()
        {
            // Android
            if (_engine == IntPtr.Zero)
                _engine = CreateEngine();
        }

        /// <summary>
        /// Stops playback, frees the engine and builds a new one. This is how changed sample rate
        /// or buffer settings take effect, since CreateEngine reads them again.
        /// </summary>
        public void ReInit()
        {
            if (_player != null)
                Stop();
            EngineDelete(Android.Runtime.JNIEnv.Handle, _engine);
            _engine = IntPtr.Zero;
            Init();
        }


        /// <summary>
        /// Picks a sample rate by CPU: 11025 Hz without NEON, 22050 Hz with NEON but fewer than 3
        /// cores, otherwise 44100 Hz. It derives the buffer size from that rate and saves both, so
        /// later launches skip detection.
        /// </summary>
        private void AutodetectSettings()
        {
            var s = _player.Settings;
            if (!HasNEON)
            {
                s.SampleRate = 11025;
            }
            else if (Math.Max(1, Compatibility.NumberOfCores) < 3)
            {
                s.SampleRate = 22050;
            }
            else
            {
                s.SampleRate = 44100;
            }

            s.BufferSize = Compatibility.GetMinimumBufferSize(s.SampleRate);
            s.Save();
        }

        /// <summary>
        /// Autodetects only when a saved rate or buffer size is zero, so stored values are reused.
        /// If EngineInit throws, the failure goes to Analytics and one retry follows with the
        /// device's recommended rate and buffer, which are saved first. A second failure propagates
        /// to the caller. Buffers are fixed at 4 and cores at 1.
        /// </summary>
        private IntPtr CreateEngine()
        {
            var sf = _player.BankPath;
            var buffers = 4;
            _cores = 1;

            var settings = _player.Settings;
            if (settings.BufferSize == 0 || settings.SampleRate == 0)
                // Let's detect
                AutodetectSettings();

            try
            {
                return EngineInit(Android.Runtime.JNIEnv.Handle, sf, settings.SampleRate, settings.BufferSize, buffers, _cores);
            }
            catch (Exception e)
            {
                Analytics.TrackException("EngineInit Error: " + settings.SampleRate + " " + buffers + " " + settings.BufferSize, e);
                // Let's detect
                settings.SampleRate = Compatibility.GetRecommendedSampleRate();
                settings.BufferSize = Compatibility.GetRecommendedBufferSize(settings.SampleRate);
                settings.Save();
                return EngineInit(Android.Runtime.JNIEnv.Handle, sf, settings.SampleRate, settings.BufferSize, buffers, _cores);
            }
        }

        public void PlayPreploaded()
        {
        }

        /// <summary>
        /// Turns the engine on and, unless hasTicker is false, replaces any running ticker with a
        /// new one. The old ticker is not awaited: it holds its own token, cancelled here, and
        /// exits at its next wait.
        /// </summary>
        internal void StartPlayer(bool hasTicker = true)
        {
            EnginePlay(Android.Runtime.JNIEnv.Handle, _engine, true);
            if (!hasTicker)
                return;
            // Ticker
            // Cancel existing task if exists
            try
            {
                // Errors while cancelling are only logged, so a new ticker still starts.
                if (_tickerCancelationTokenSource != null && !_tickerCancelationTokenSource.IsCancellationRequested)
                    _tickerCancelationTokenSource.Cancel();
            }
            catch (Exception e)
            {
                Logger.Error("StartPlayer cancellation error", e);
            }

            _tickerCancelationTokenSource = new CancellationTokenSource();
            // Ticker reads the token from this field when it starts, so the field must be assigned
            // before the task is launched, as here.
            _ticker = Task.Factory.StartNew(Ticker, _tickerCancelationTokenSource.Token);
        }

        /// <summary>
        /// The order matters. The MIDI player is freed first, then the engine is turned off, and
        /// only then is the ticker stopped. The ticker reads the handle under the same lock as the
        /// free, so it never reads a freed handle.
        /// </summary>
        internal void StopPlayer()
        {
            // Delete
            lock (_midiPlayerLock)
            if (_midiPlayer != IntPtr.Zero)
            {
                EngineDeleteMidiPlayer(_engine, _midiPlayer);
                _midiPlayer = IntPtr.Zero;
            }
            EngineTurnOff(Android.Runtime.JNIEnv.Handle, _engine);
            // Waits only while the ticker's source is not yet cancelled, so a second Stop returns
            // without waiting.
            if (_tickerCancelationTokenSource != null && !_tickerCancelationTokenSource.IsCancellationRequested)
            {
                _tickerCancelationTokenSource.Cancel();
                try
                {
                    // Gives the ticker up to 10 seconds. On timeout the ArgumentException is not
                    // caught below and reaches the caller.
                    if (_ticker != null && !_ticker.Wait(10000))
                        throw new ArgumentException("Can't stop player");
                }
                catch (AggregateException e)
                {
                    // Handle rethrows any inner exception other than TaskCanceledException, so
                    // errors the ticker rethrew reach the caller.
                    e.Handle(ex => ex is TaskCanceledException);
                }
            }
        }

        /// <summary>
        /// Does nothing without a MIDI player; passes -1 when looping and 0 otherwise.
        /// </summary>
        public void SetLoop(bool isLoop)
        {
            if (_midiPlayer == IntPtr.Zero)
                return;
            MidiPlayerSetLoop(_midiPlayer, isLoop ? -1 : 0);
        }

        /// <summary>
        /// Resets the end flag, exports only the given section at the track's tempo (120 when
        /// unset), and starts from the track's saved time.
        /// </summary>
        public void PlaySection(Track track, Section section)
        {
            StartPlayer();
            // Export midi
            var file = TempMidi();
            _lastTrack = track;
            _isTrackEnded = false;
            var data = _player.MidiService.SaveTrack(track, track.Tempo ?? 120, section);
            using (var outputFile = System.IO.File.Create(file))
                MidiFile.Export(outputFile, data);
            PlayMidi(file, _player.IsLoop, track.PlayerSettings.Time);
        }

        /// <summary>
        /// true stops and frees the MIDI player and ticker. false resumes by reloading the temp
        /// MIDI file from the saved time of the current song, or else the current track. A song
        /// takes precedence and also reapplies mixer volumes. If the file is gone, nothing happens;
        /// with neither song nor track, the engine and ticker start but nothing is loaded.
        /// </summary>
        public void Pause(bool toggle)
        {
            if (toggle)
                StopPlayer();
            else
            {
                var file = TempMidi();
                if (System.IO.File.Exists(file))
                {
                    StartPlayer();
                    double time;
                    if (_player.Song != null)
                    {
                        time = _player.Song.PlayerSettings.Time;
                        UpdateMixerStates(_player.Song);
                    }
                    else if (_player.Track != null)
                        time = _player.Track.PlayerSettings.Time;
                    else
                        return;
                    PlayMidi(file, _player.IsLoop, time);
                }
            }
        }

        /// <summary>
        /// One fixed cache path shared by PlaySection, PlaySong, Pause and EncodeMP3. Each export
        /// overwrites it, and EncodeMP3 deletes it afterwards, so a later Pause(false) finds no
        /// file to resume.
        /// </summary>
        string TempMidi()
        {
            return _player.Workspace.Context.CacheDir.AbsolutePath + "/temp.mid";
        }

        /// <summary>
        /// Exports the whole song. The preload step runs after the seek and before play. It
        /// reselects instruments only when starting mid-song (saved time above 0), but always
        /// reapplies mixer volumes.
        /// </summary>
        public void PlaySong(Song song, bool quickLoad)
        {
            StartPlayer();
            // Export midi
            var file = TempMidi();
            var data = _player.MidiService.SaveSong(song, false, true);
            using (var outputFile = System.IO.File.Create(file))
                MidiFile.Export(outputFile, data);
            _song = song;

            Action preload = () =>
            {
                if (song.PlayerSettings.Time > 0)
                    PreloadInstruments(song);
                UpdateMixerStates(song);
            };
            PlayMidi(file, _player.IsLoop, song.PlayerSettings.Time, preload);
        }

        public void PlaySongMetronome(Song song)
        {
        }

        /// <summary>
        /// Frees any previous player, loads the file, reads its duration, then sets loop and start
        /// time before prePlay and play. That order lets prePlay act on the new handle already
        /// positioned.
        /// </summary>
        void PlayMidi(string file, bool isLoop, double? time = null, Action prePlay = null)
        {
            lock (_midiPlayerLock)
            if (_midiPlayer != IntPtr.Zero)
            {
                EngineDeleteMidiPlayer(_engine, _midiPlayer);
                _midiPlayer = IntPtr.Zero;
            }
            _midiPlayer = EngineCreateMidiPlayer(_engine, file);
            // For example, a duration of 1000 with a looping player reporting 1250 makes Position
            // and Ticker see 250.
            _maxTrackLength = MidiPlayerGetDuration(_midiPlayer);
            SetLoop(isLoop);
            if (time.HasValue)
                ChangeTime(time.Value);

            prePlay?.Invoke();

            MidiPlayerPlay(_midiPlayer);
        }

        /// <summary>
        /// Renders offline on _exportEngine: the song goes to the temp MIDI file, the MIDI player
        /// renders raw PCM into the cache, and that PCM is encoded to MP3. The MP3 goes to
        /// outputFile, or to a default cache path when it is null. The path is returned.
        /// </summary>
        public string EncodeMP3(Song song, string outputFile)
        {
            var midi = TempMidi();
            string pcm = null;
            string midiFilePath = null;
            var player = IntPtr.Zero;
            if (_exportEngine == IntPtr.Zero)
                _exportEngine = CreateEngine();
            try
            {
                var data = _player.MidiService.SaveSong(song, false, true);
                using (var midiStream = System.IO.File.Create(midi))
                    MidiFile.Export(midiStream, data);

                player = EngineCreateMidiPlayer(_exportEngine, midi);
                MidiPlayerPlay(player);

                var context = _player.Workspace.Context;
                pcm = context.CacheDir.AbsolutePath + "/temp_file.pcm";
                midiFilePath = outputFile ?? context.CacheDir.AbsolutePath + "/zendelix_song.mp3";

                MidiPlayerGeneratePCM(player, pcm);
                MidiPlayerEncodeMP3(player, pcm, midiFilePath);
                return midiFilePath;
            }
            finally
            {
                // Delete
                EngineDeleteMidiPlayer(_exportEngine, player);
                player = IntPtr.Zero;
                EngineReset(Android.Runtime.JNIEnv.Handle, _exportEngine);

                if (System.IO.File.Exists(midi))
                    System.IO.File.Delete(midi);
                // pcm is still null when an earlier step throws; File.Exists(null) returns false,
                // so the delete is skipped.
                if (System.IO.File.Exists(pcm))
                    System.IO.File.Delete(pcm);
            }
        }


        #region Actions

        /// <summary>
        /// Does nothing without a MIDI player. Updating prevNow keeps the ticker from treating the
        /// jump as a wrap.
        /// </summary>
        public void ChangeTime(double time)
        {
            if (_midiPlayer == IntPtr.Zero)
                return;
            var value = (float)time;
            prevNow = value;
            MidiPlayerSetTicks(_midiPlayer, value);
        }

        /// <summary>
        /// Index 0 is the solo track and 1..Count are accompaniment tracks. A track's volume from 0
        /// to 1 scales to 0..127 with truncation, e.g. 0.5 gives 63. Muted tracks get 0, and when
        /// PlayerSettings.Solo is set every other track gets 0.
        /// </summary>
        public void UpdateMixerStates(Song song)
        {
            if (_midiPlayer == IntPtr.Zero)
                return;

            for (byte i = 0; i < song.Accompaniment.Count + 1; i++)
            {
                var track = i == 0 ? song.Solo : song.Accompaniment[i - 1];
                var value = track.Volume;
                if (song.PlayerSettings.Muted.Contains(track))
                    value = 0;
                if (song.PlayerSettings.Solo != null && track != song.PlayerSettings.Solo)
                    value = 0;
                EngineChangeVolume(_engine, track.Channel, (int)(value * 127));
            }
        }

        public void ReloadTrack(Song song, Track t)
        {
        }

        /// <summary>
        /// Same 0..127 scaling as UpdateMixerStates, e.g. 1.0 gives 127; it is applied even without
        /// a MIDI player.
        /// </summary>
        public void ChangeVolume(byte channel, float volume)
        {
            EngineChangeVolume(_engine, channel, (int)(volume * 127));
        }

        /// <summary>
        /// Drumset tracks are selected from bank 10 and all others from bank 0.
        /// </summary>
        public void Preload(Track track)
        {
            if (track.Type == TrackType.Drumset)
                EngineSelectInstrument(_engine, track.Channel, 10, track.Instrument);
            else
                EngineSelectInstrument(_engine, track.Channel, 0, track.Instrument);
        }

        /// <summary>
        /// The solo track is always selected from bank 0; accompaniment tracks use bank 10 when
        /// they are drumsets.
        /// </summary>
        public void PreloadInstruments(Song song)
        {
            EngineSelectInstrument(_engine, song.Solo.Channel, 0, song.Solo.Instrument);
            foreach (var track in song.Accompaniment)
                EngineSelectInstrument(_engine, track.Channel, track.Type == TrackType.Drumset ? 10 : 0, track.Instrument);
        }

        public void NoteOn(int channel, int note, int velocity)
        {
            EngineNoteOn(_engine, channel, note, velocity);
        }

        public void NoteOff(int channel, int note)
        {
            EngineNoteOff(_engine, channel, note);
        }

        public void NoteOnOff(int channel, int note, int velocity, UInt32 dateOn, UInt32 dateOff)
        {
            EngineNoteOnOff(_engine, channel, note, velocity, dateOn, dateOff);
        }

        public void Stop()
        {
            // Called when pressed stop button
            StopPlayer();
        }

        /// <summary>
        /// The MIDI player position folded into one pass of the track, or 0 with no player loaded.
        /// </summary>
        public double Position
        {
            get
            {
                return _midiPlayer != IntPtr.Zero ? (MidiPlayerGetTicks(_midiPlayer) % _maxTrackLength) : 0;
            }
        }
        #endregion

        /// <summary>
        /// Polls every 100 ms. A position lower than the last one raises TrackEnded and resets
        /// prevNow to -1, so the next reading counts as fresh (e.g. 9.9 then 0.1). Other positions
        /// go to OnTick, or to OnCountInTick while the metronome plays.
        /// </summary>
        void Ticker()
        {
            prevNow = -1;
            try
            {
                var token = _tickerCancelationTokenSource.Token;
                token.ThrowIfCancellationRequested();
                var t = 100;
                do
                {
                    // The unlocked check skips the lock while idle; the handle is checked again
                    // under the lock, because StopPlayer may free it in between.
                    if (_midiPlayer != IntPtr.Zero)
                    {
                        double now;
                        lock (_midiPlayerLock)
                            now = _midiPlayer != IntPtr.Zero ? MidiPlayerGetTicks(_midiPlayer) : double.NaN;
                        now = now % _maxTrackLength;

                        // NaN means the handle was freed between the two checks; that reading is
                        // skipped.
                        if (!double.IsNaN(now))
                        {
                            if (now < prevNow)
                            {
                                prevNow = -1;
                                OnTrackEnded(EventArgs.Empty);
                            }
                            else
                            {
                                prevNow = now;
                                if (!_player.MetronomePlaying)
                                    _player.OnTick(now);
                                else
                                    _player.OnCountInTick(now);
                            }
                        }
                    }

                    // WaitOne returns true once cancellation is signalled, ending the loop at once
                    // instead of after the full 100 ms.
                    if (token.WaitHandle.WaitOne(t))
                        break;
                }
                while (!token.IsCancellationRequested);
            }
            catch (Exception e)
            {
                // Logged and rethrown so the task faults and the error comes out of StopPlayer's
                // Wait.
                Logger.Error(e);
                throw;
            }
            finally
            {

            }
        }

        public void Dispose()
        {
        }
    }
}
