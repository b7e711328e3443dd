/*
 * Song is the root of a composition: a Main track whose sections and time signature define the
 * song's length, a Solo track, accompaniment tracks, and descriptive metadata and counters. The
 * constructor builds a default song: a 4/4 Main at tempo 120 with one 4-bar section, and a Solo
 * with one 4-bar section. Accompaniment changes go through AddOrReplaceAccompaniment, which keeps
 * only one drumset and can reassign channels, with the drumset always on 9. Loaded upgrades data
 * older than type version 2 and then stamps the latest version. Copy duplicates the tracks, and
 * Merge pulls identity and counter fields from a SongDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zendelix.Dto;
using Zendelix.Engine;
using Zendelix.Services;

namespace Zendelix.Sequencer {

    public class Song: BaseEntity {
        #region Properties
        /// <summary>
        /// Stamped by the constructor and by Loaded.
        /// </summary>
        public const byte LatestTypeVersion = 4;
        public const byte RelativeScalesVersion = 4;
        public PlayerSettings PlayerSettings { get; set; }
        public Track Main { get; set; }
        public Track Solo { get; set; }
        public SoloPreset SoloPreset { get; set; }
        public bool IsPrivate { get; set; }
        public bool HasLyrics { get; set; }
        public long Votes { get; set; }
        public long Comments { get; set; }
        public long Views { get; set; }
        public long Remixes { get; set; }
        public Instruments Instruments { get; set; }
        public List<Track> Accompaniment { get; set; }
        public SongDto InspiredBySong { get; set; }
        public SongDto InspiredByRootSong { get; set; }
        public UserDto InspiredByUser { get; set; }
        public DateTime? InspiredBySongDate { get; set; }
        public string Name { get; set; }
        public string Album { get; set; }
        public string Description { get; set; }
        public string Style { get; set; }
        public string Artist { get; set; }
        public string Copyright { get; set; }
        public string Year { get; set; }
        public Semitone KeyTone { get; set; }
        public int? KeyTypeId { get; set; }
        public List<TagDto> Tags { get; set; }
        #endregion

        /// <summary>
        /// The unnamed song still gets every default from the named constructor.
        /// </summary>
        public Song()
            : this(null) {
        }

        /// <summary>
        /// A drumset always takes the slot of an existing drumset, ignoring the given index.
        /// Otherwise -1 appends, and any other index replaces that slot, which throws when out of
        /// range.
        /// </summary>
        public void AddOrReplaceAccompaniment(Track newTrack, int index = -1, bool recalculateChannels = true) {
            if (newTrack.Type == TrackType.Drumset) {
                var oldDrumset = Accompaniment.FirstOrDefault(t => t.Type == TrackType.Drumset);
                if (oldDrumset != null) {
                    index = Accompaniment.IndexOf(oldDrumset);
                }
            }

            if (index < 0) {
                Accompaniment.Add(newTrack);
            } else {
                Accompaniment[index] = newTrack;
            }

            // Without recalculation only a drumset gets its channel forced to 9; other tracks keep
            // theirs.
            if (recalculateChannels) {
                RecalculateChannels();
            } else {
                if (newTrack.Type == TrackType.Drumset) {
                    newTrack.Channel = 9;
                }
            }
        }

        /// <summary>
        /// Numbering starts one past the solo channel, or at 1 without a solo. With the solo on 0,
        /// melodic tracks get 1 to 8 and then 10 onwards, while drumsets get 9. The final sort
        /// orders the list by channel, so a drumset ends up between channels 8 and 10.
        /// </summary>
        private void RecalculateChannels() {
            var channel = (byte)(Solo == null ? 1 : Solo.Channel + 1);
            foreach (var track in Accompaniment) {
                if (track.Type == TrackType.Drumset) {
                    track.Channel = 9;
                } else {
                    // The counter skips 9, so a melodic track does not share the drumset channel.
                    if (channel == 9) {
                        channel++;
                    }
                    track.Channel = channel++;
                }
            }

            Accompaniment.Sort((a, b) => a.Channel.CompareTo(b.Channel));
        }

        /// <summary>
        /// A solo created here by InitSoloIfNeeded already has a 4-bar section, so the 2-bar
        /// section is only added to an existing solo that has none. The version is stamped on every
        /// load, upgraded or not.
        /// </summary>
        internal void Loaded() {
            if (TypeVersion < 2) {
                InitSoloIfNeeded();
                Solo.Type = TrackType.Solo;
                Solo.Channel = 0;

                if (Solo.Sections.Count == 0) {
                    var soloSection = new Section { Bars = 2 };
                    Solo.Sections.Add(soloSection);
                }

                RecalculateChannels();
            }

            TypeVersion = LatestTypeVersion;
        }

        /// <summary>
        /// Does nothing when a solo exists, so calling it again is harmless.
        /// </summary>
        private void InitSoloIfNeeded() {
            if (Solo != null) {
                return;
            }

            Solo = new Track { Channel = 0, Volume = 1, Type = TrackType.Solo };
            var newSection1 = new Section { Bars = 4 };
            Solo.Sections.Add(newSection1);
        }

        /// <summary>
        /// Bars is set after the section joins Main; the setter stores 4 either way.
        /// </summary>
        public Song(string name) {
            TypeVersion = LatestTypeVersion;
            Name = name;
            KeyTypeId = 268;
            KeyTone = Semitone.C;
            Tags = new List<TagDto>();
            PlayerSettings = new PlayerSettings();
            Accompaniment = new List<Track>();
            InitSoloIfNeeded();
            Main = new Track { Numerator = 4, Denumerator = 4, Tempo = 120 };
            var newSection0 = new Section();
            Main.Sections.Add(newSection0);
            newSection0.Bars = 4;
        }

        /// <summary>
        /// Each section adds its bar width in 128ths times the 128th length times its bars, cut to
        /// an int per section. For example, a 128-wide bar with n128 = 3 and 4 bars adds 1536. When
        /// n128 is positive the tempo is ignored, and every section is measured with Main's time
        /// signature.
        /// </summary>
        public int GetLength(int tempo, int n128 = 0) {
            float n128Lenth = n128 > 0 ? n128 : Main.Get128thDuration(tempo);

            int length = 0;
            for (int i = 0; i < Main.Sections.Count; i++) {
                Section section = Main.Sections[i];
                float barWidthS = section.BarWidthIn128th(Main) * n128Lenth;
                length += (int)(barWidthS * section.Bars);
            }

            return length;
        }

        /// <summary>
        /// Only Main is searched. Sorting changes the real section lists, and a first item walks
        /// back to the last event of the nearest earlier section that has events. It returns null
        /// for the song's first event or for one found in no section.
        /// </summary>
        public Event PreviousEvent(Event e) {
            Section section = Main.Sections.FirstOrDefault(s => s.Items.Contains(e));
            if (section == null) {
                return null;
            }

            section.SortItems();
            int itemIndex = section.Items.IndexOf(e);
            if (itemIndex < 0) {
                return null;
            }

            if (itemIndex == 0) {
                int sectionIndex = Main.Sections.IndexOf(section);
                while (sectionIndex != 0) {
                    sectionIndex--;
                    section = Main.Sections[sectionIndex];
                    section.SortItems();
                    Event lastEvent = section.Items.LastOrDefault();
                    if (lastEvent != null) {
                        return lastEvent;
                    }
                }

                return null;
            } else {
                return section.Items[itemIndex - 1];
            }
        }

        /// <summary>
        /// The constructor sets KeyTone to C, so the chord fallback is reached only after KeyTone
        /// has been set to null.
        /// </summary>
        public Semitone CalculatedKey {
            get {
                if (KeyTone != null) {
                    return KeyTone;
                }

                EventChord chord = FirstEventChord;
                return chord == null ? Semitone.C : chord.Root;
            }
        }

        /// <summary>
        /// Returns the first chord that has a root, scanning sections in order and events in list
        /// order.
        /// </summary>
        internal EventChord FirstEventChord {
            get {
                foreach (Section section in Main.Sections) {
                    foreach (Event e in section.Items) {
                        if (e.Chord != null && e.Chord.Root != null) {
                            return e.Chord;
                        }
                    }
                }

                return null;
            }
        }

        #region Events

        public event EventHandler<EventArgs> StateChanged;

        protected internal virtual void OnStateChanged(EventArgs e) {
            if (StateChanged != null) {
                StateChanged(this, e);
            }
        }


        #endregion

        /// <summary>
        /// new Song() builds defaults that are then overwritten. Main and Solo are copied through
        /// Track.Copy, but the accompaniment list is new while its Track objects are shared, and so
        /// are the TagDto objects. When Tags or Accompaniment is null, the copy keeps its own empty
        /// list.
        /// </summary>
        public Song Copy() {
            var copy = new Song();
            CopyTo(copy);
            copy.IsPrivate = IsPrivate;
            copy.HasLyrics = HasLyrics;
            copy.Votes = Votes;
            copy.Comments = Comments;
            copy.Views = Views;
            copy.Remixes = Remixes;
            copy.Instruments = Instruments;
            copy.InspiredBySong = InspiredBySong;
            copy.InspiredByRootSong = InspiredByRootSong;
            copy.InspiredByUser = InspiredByUser;
            copy.InspiredBySongDate = InspiredBySongDate;
            copy.Name = Name;
            copy.Album = Album;
            copy.Description = Description;
            copy.Style = Style;
            copy.Artist = Artist;
            copy.Copyright = Copyright;
            copy.Year = Year;
            copy.KeyTone = KeyTone;
            copy.KeyTypeId = KeyTypeId;
            if (Tags != null) {
                copy.Tags = new List<TagDto>(Tags);
            }

            if (Accompaniment != null) {
                copy.Accompaniment = new List<Track>(Accompaniment);
            }

            copy.Main = Main.Copy();
            copy.Solo = Solo.Copy();
            copy.PlayerSettings = PlayerSettings.Copy();
            if (SoloPreset != null) {
                copy.SoloPreset = SoloPreset.Copy();
            }

            return copy;
        }

        /// <summary>
        /// Takes identity, counters, inspiration links, creation info and version from the dto; the
        /// tracks, name and key are left alone. Tags becomes the dto's own list.
        /// </summary>
        public void Merge(SongDto dto) {
            Id = dto.Id;
            InspiredByRootSong = dto.InspiredByRootSong;
            InspiredBySong = dto.InspiredBySong;
            InspiredBySongDate = dto.InspiredBySongDate;
            InspiredByUser = dto.InspiredByUser;
            Views = dto.Views;
            Votes = dto.Votes;
            Comments = dto.Comments;
            Remixes = dto.Remixes;
            Url = dto.Url;
            CreatedAt = dto.CreatedAt;
            CreatedBy = dto.CreatedBy;
            Tags = dto.Tags;
            Version = dto.Version;
        }
    }
}
