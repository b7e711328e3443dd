/*
 * Drives playback, live notes, MP3 encoding and sound-bank setup on Android by wrapping an
 * AndroidSequencer behind the base Player. Init must run before most calls, because it creates the
 * sequencer and hooks its TrackEnded event; Preload is the one place that creates it on demand.
 * Playing a song or track attaches handlers to its settings, so time, mixer and volume edits are
 * forwarded to the sequencer. ReleaseEvents detaches those handlers before anything new is loaded.
 * Sequencer work runs on background tasks, with a lock on syncObject keeping stop, start and song
 * loading apart, and State is set back on the main thread.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Java.IO;
using Zendelix.Engine.AndroidEx;
using Zendelix.Midi;
using Zendelix.Sequencer;
using Zendelix.Services;
using Player = Zendelix.Services.Player;
using Thread = System.Threading.Thread;

namespace Zendelix.Helper
{
    public class PlatformPlayer : Player
    {
        /// <summary>
        /// Used to move State changes onto the main thread from Stop and the TrackEnded handler.
        /// </summary>
        internal Workspace Workspace { get; set; }
        
        private AndroidSequencer sequencer;
        private Section _section;

        public PlatformPlayer(Workspace workspace, MidiService midiService, Settings settings) : base(midiService,
            settings)
        {
            Workspace = workspace;
            // Static sequencer preparation runs here, before Init builds the instance.
            AndroidSequencer.PreInit();
        }

        public override void LoopChanged()
        {
            // Before Init there is no sequencer, so nothing is forwarded.
            if (sequencer == null) return;
            sequencer.SetLoop(IsLoop);
        }

        public override double Position
        {
            get { return sequencer.Position; }
        }

        public override async Task PlayTrack(Track track, Section section)
        {
            _isSongMode = false;

            // In one-shot preview mode the track plays through the separate note player, and the
            // sequencer is neither stopped nor touched.
            if (Settings.TrackPreviewMode == TrackPreviewMode.OneShotPreview)
            {
                _timeNotePlayer.Track = track;
                _timeNotePlayer.Section = section;
                _timeNotePlayer.Play();
            }
            else
            {
                // The sequencer is stopped first. The next continuation swaps in the new track and
                // starts the section. The last continuation sets Playing on the synchronization
                // context captured here, so this method must be called from a thread that has one,
                // such as the UI thread.
                await Stop()
                    .ContinueWith(task =>
                    {
                        ReleaseEvents();
                        Track = track;
                        Track.TempoChanged += TempoChanged;
                        // Removing the handler before adding it keeps it attached only once, even
                        // if this track was already hooked.
                        Track.PlayerSettings.TimeChanged -= TrackTimeChanged;
                        Track.PlayerSettings.TimeChanged += TrackTimeChanged;
                        sequencer.PlaySection(track, section);
                    })
                    .ContinueWith(task => { State = PlayerState.Playing; },
                        TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public override async Task Pause(bool toggle)
        {
            var previewMode = Settings.TrackPreviewMode;

            // The preview path applies only outside song mode. A song started with PlaySong still
            // pauses through the sequencer even when track preview is set to one-shot.
            if (!_isSongMode && previewMode == TrackPreviewMode.OneShotPreview)
            {
                _timeNotePlayer.PausePreview(toggle);
            }
            else
            {
                await Task.Factory.StartNew(() => sequencer.Pause(toggle))
                    .ContinueWith(
                        task =>
                        {
                            // A toggle of true means paused; false means resumed.
                            if (toggle)
                                State = PlayerState.Paused;
                            else
                                State = PlayerState.Playing;
                        }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        
        /// <summary>
        /// Unhooks every handler that PlaySongInternal or PlayTrack attached, then clears Song and
        /// Track. After that, edits to a song or track that is no longer loaded cannot move the
        /// sequencer.
        /// </summary>
        private void ReleaseEvents()
        {
            if (Song != null)
            {
                Song.PlayerSettings.TimeChanged -= SongTimeChanged;
                Song.PlayerSettings.TempoChanged -= TempoChanged;
                Song.PlayerSettings.MixerChanged -= HandleMixerChanged;
                Song.Solo.VolumeChanged -= HandleVolumeChanged;
                foreach (var item in Song.Accompaniment)
                    item.VolumeChanged -= HandleVolumeChanged;
            }

            Song = null;

            if (Track != null)
            {
                Track.PlayerSettings.TimeChanged -= TrackTimeChanged;
                Track.TempoChanged -= TempoChanged;
            }

            Track = null;
        }
        
        private string DebugBank = "/sdcard/zendelix.sf2";

        /// <summary>
        /// Playback is stopped before encoding, and the encoding itself runs on the thread pool.
        /// </summary>
        public override async Task<string> EncodeMP3(Sequencer.Song song, string outputFile = null)
        {
            await Stop();
            return await Task.Run(() => sequencer.EncodeMP3(song, outputFile));
        }

        public override async Task PlaySong(Sequencer.Song song)
        {
            _isSongMode = true;

            // count-in
            if (song.PlayerSettings.Metronome)
            {
                // With the metronome on and count-in enabled, the song starts in metronome mode.
                // MetronomePlaying tells the TrackEnded handler in Init that the next end is the
                // count-in finishing, not the song.
                if (Settings.MetronomeCountIn)
                {
                    MetronomePlaying = true;
                    // Resets the tick to the same double.MinValue marker that ResetPosition and
                    // the TrackEnded handler use.
                    song.PlayerSettings._metronomeTick = double.MinValue;

                    OnCountInStarted(EventArgs.Empty);

                    await PlaySongInternal(song, false, true);
                }
                else
                {
                    await PlaySongInternal(song, false, false);
                }
            }
            else
            {
                await PlaySongInternal(song, false, false);
            }
        }

        /// <summary>
        /// This one lock is shared by PlaySongInternal, StartPlayer and Stop.
        /// </summary>
        private object syncObject = new object();

        private async Task PlaySongInternal(Sequencer.Song song, bool quickLoad, bool metronome)
        {
            await Task.Factory.StartNew(() =>
            {
                // Stopping and rewiring happen under the same lock as Stop and StartPlayer, so a
                // concurrent stop cannot interleave with a half-swapped song.
                lock (syncObject)
                {
                    sequencer.Stop();

                    ReleaseEvents();

                    Track = null;
                    Song = song;

                    Song.PlayerSettings.TempoChanged += TempoChanged;
                    Song.PlayerSettings.TimeChanged += SongTimeChanged;
                    song.PlayerSettings.MixerChanged += HandleMixerChanged;
                    Song.Solo.VolumeChanged += HandleVolumeChanged;
                    foreach (var item in Song.Accompaniment)
                        item.VolumeChanged += HandleVolumeChanged;

                    if (metronome)
                        sequencer.PlaySongMetronome(song);
                    else
                        sequencer.PlaySong(song, quickLoad);
                }
            }).ContinueWith(task => { State = PlayerState.Playing; },
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Rewinds the loaded song or track to time 0 and clears the count-in flag.
        /// </summary>
        private void ResetPosition()
        {
            if (Song != null)
            {
                Song.PlayerSettings.Time = 0;
                Song.PlayerSettings._metronomeTick = double.MinValue;
            }

            if (Track != null)
            {
                Track.PlayerSettings.Time = 0;
            }

            MetronomePlaying = false;
        }

        private void TempoChanged(object sender, EventArgs e)
        {
        }

        private void SongTimeChanged(object sender, EventArgs e)
        {
            if (Song == null) return;
            // Seeks slightly before the new time, clamped at zero: a time of 2.5 seeks to 2.49,
            // and a time of 0.004 seeks to 0.
            sequencer.ChangeTime(Math.Max(Song.PlayerSettings.Time - 0.01, 0));
        }

        private void TrackTimeChanged(object sender, EventArgs e)
        {
            if (Track == null) return;
            sequencer.ChangeTime(Math.Max(Track.PlayerSettings.Time - 0.01, 0));
        }

        private void HandleMixerChanged(object sender, EventArgs e)
        {
            sequencer.UpdateMixerStates(Song);
        }

        private void HandleVolumeChanged(object sender, EventArgs e)
        {
            var track = (Track) sender;
            // Drum tracks use channel 9, the zero-based General MIDI percussion channel; other
            // tracks use their own channel. The track is reloaded before the volume is applied.
            var ch = track.Type == TrackType.Drumset ? (byte) 9 : track.Channel;
            sequencer.ReloadTrack(Song, track);
            sequencer.ChangeVolume(ch, track.Volume);
        }

        public override void Preload(Track track)
        {
            // Preload is the only method here that creates a missing sequencer. It reports the
            // missing sequencer as a non-fatal exception, runs Init, then logs an event.
            if (sequencer == null)
            {
                Analytics.TrackException("sequencer", new System.Exception("Sequencer is null"), false);
                Init();
                Analytics.TrackEvent(this, "Sequencer Reinitiated");
            }

            sequencer.Preload(track);
        }

        public override void NoteOn(int channel, int note, int velocity)
        {
            // Each note first starts the player without a ticker.
            sequencer.StartPlayer(false);
            sequencer.NoteOn(channel, note, velocity);
        }

        public override void NoteOff(int channel, int note)
        {
            sequencer.NoteOff(channel, note);
        }

        public override void NoteOnOff(int channel, int note, int velocity, uint dateOn, uint dateOff)
        {
            sequencer.NoteOnOff(channel, note, velocity, dateOn, dateOff);
        }

        public override void StartPlayer(bool hasTicker = true)
        {
            lock (syncObject)
            {
                sequencer.StartPlayer(hasTicker);
            }
        }

        public override async Task Stop()
        {
            var previewMode = Settings.TrackPreviewMode;

            // Uses the same routing rule as Pause: the note player handles one-shot preview
            // outside song mode.
            if (!_isSongMode && previewMode == TrackPreviewMode.OneShotPreview)
            {
                _timeNotePlayer.Stop();
            }
            else
            {
                // Unlike PlayTrack, this method sets State through
                // Workspace.BeginInvokeOnMainThread, so the calling thread needs no
                // synchronization context.
                await Task.Run(() =>
                    {
                        lock (syncObject)
                        {
                            sequencer.Stop();
                        }
                    })
                    .ContinueWith(task => Workspace.BeginInvokeOnMainThread(() => State = PlayerState.Stopped));
            }
        }

        public override void Init()
        {
            // The sequencer and its TrackEnded handler are created once; later calls only rerun
            // sequencer.Init.
            if (sequencer == null)
            {
                sequencer = new AndroidSequencer(this);

                sequencer.TrackEnded += (sender, e) =>
                {
                    // This is the end of a count-in. The flag is cleared, listeners are told the
                    // count-in ended, the tick is reset, and PlayPreploaded is called instead of
                    // stopping.
                    if (MetronomePlaying)
                    {
                        MetronomePlaying = false;
                        OnCountInEnded(EventArgs.Empty);
                        Song.PlayerSettings._metronomeTick = double.MinValue;
                        sequencer.PlayPreploaded();
                        return;
                    }

                    // Playback stops when looping is off on the player, or when the loaded song
                    // sets IsLoop explicitly to false. A song whose IsLoop is null follows the
                    // player setting, and a looping song raises Restarted instead.
                    if (!IsLoop || (Song != null && Song.PlayerSettings.IsLoop != null && !Song.PlayerSettings.IsLoop.Value))
                    {
                        Workspace.BeginInvokeOnMainThread(() =>
                        {
                            sequencer.Stop();

                            State = PlayerState.Stopped;
                        });
                    }
                    else
                    {
                        OnRestarted(EventArgs.Empty);
                    }
                };
            }

            sequencer.Init();
        }

        public override void ReInit()
        {
            sequencer.ReInit();
        }

        public async override Task Prepare()
        {
            #region huawei device, ignore app data dir, use /sdcard/

            try
            {
                // A readable, non-empty bank at DebugBank overrides BankPath. Any error during the
                // check is ignored, and the normal path lookup applies.
                var file = new Java.IO.File(DebugBank);
                if (file.Exists() && file.CanRead() && file.Length() > 0)
                    BankPath = DebugBank;
            }
            catch
            {}

            #endregion

            await base.Prepare();
        }

        public override bool HasBankFile
        {
            get
            {
                var file = new Java.IO.File(BankPath);
                // A file shorter than Sf2Size counts as missing. The BankPath getter can throw
                // NoSpaceAvailableException, and that exception passes through here.
                return file.Exists() && file.Length() >= Sf2Size;
            }
        }

        protected override void CheckAvailableSpace()
        {
            // Nothing needs checking when a full bank exists. Otherwise a data directory with the
            // required free space must be found, or NoSpaceAvailableException is thrown.
            if (HasBankFile) return;
            
            if (Compatibility.GetDataDirectoryForExpectedFreeSpace(39066662) == null)
                throw new NoSpaceAvailableException();
        }

        private string _bankPath;
        const string BankFileName = "zendelix.sf2";

        /// <summary>
        /// Lookup order is: an explicitly set path; then an existing bank of Sf2Size found by
        /// Compatibility; then the bank file name inside a data directory with enough free space.
        /// If none of these applies, the getter throws NoSpaceAvailableException.
        /// </summary>
        public override string BankPath
        {
            set { _bankPath = value; }
            get
            {
                if (!string.IsNullOrEmpty(_bankPath))
                    return _bankPath;

                var dir = Compatibility.GetPathToSpecificFile(BankFileName, Sf2Size);
                if (dir == null)
                {
                    dir = Compatibility.GetDataDirectoryForExpectedFreeSpace(39066662);
                    if (dir != null)
                        return Path.Combine(dir, BankFileName);

                    throw new NoSpaceAvailableException();
                }

                return dir;
            }
        }
        
        /// <summary>
        /// Streams the bank from UrlToSf2 to dst, overwriting any existing file, in reads of up to
        /// 64 KiB.
        /// </summary>
        protected override async Task DownloadSF2(string dst)
        {
            var r = await Engine.ThrottledHttp.GetResponse(Player.UrlToSf2);

            using (r)
            using (var inStream = r.GetResponseStream())
            using (var outStream = new FileOutputStream(dst, false))
            {
                var bytes = new byte[65536];
                int count;
                long current = 0;
                var i = 0;

                while ((count = inStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    outStream.Write(bytes, 0, count);
                    current += count;
                    // Progress fires after every fifth read; with full 65536-byte reads, the first
                    // report comes at 327680 bytes.
                    if (++i % 5 == 0)
                        OnInitProgress(new PlayerInitProgressEventArgs
                        {
                            Total = Sf2Size,
                            Current = current
                        });
                }

                // A stream that ends before Sf2Size bytes raises WebException, and the bytes
                // already written stay in dst.
                if (current < Sf2Size)
                    throw new WebException("Connection broken");
            }
        }
    }
}
