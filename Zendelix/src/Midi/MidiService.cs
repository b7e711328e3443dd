/*
 * Converts between MIDI files and the song model, and turns a song into an NAudio
 * MidiEventCollection for playback or export. MidiToStyle and MidiToSolo read the busiest track of
 * a multi-track file and rebuild events measured in 128th notes. SaveSong works in ticks, at 15
 * ticks per 128th: each accompaniment track's style sections are laid over the main track's
 * sections through CreateSectionMap. Chord-based tracks then resolve their note indexes to pitches
 * through GetNoteForIndex. SaveTrack and SaveSection export a single track, and the
 * PlayXxxForFormula methods build short previews of a chord.
 */
using NAudio.Midi;
using Zendelix.Sequencer;
using Zendelix.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zendelix.Midi
{
	public class MidiService
	{
		private ChordService _chordService;
		private Settings _settings;
		public const int MetronomeChannel = 14;

		/// <summary>The default velocity.</summary>
		private const int DefaultVelocity = 100;

		/// <summary>Constant 16th note meter.</summary>
		public const int METER_SIXTEENTH = 6;
		/// <summary>Constant 8th note meter.</summary>
		public const int METER_EIGHTH = 12;
		/// <summary>Constant 4th note meter.</summary>
		public const int METER_QUARTER = 24;
		/// <summary>Constant half note meter.</summary>
		public const int METER_HALF = 48;
		/// <summary>Constant whole note note meter.</summary>
		public const int METER_WHOLE = 96;
		/// <summary>Constant default meter value.</summary>
		public const int DEFAULT_METER = METER_QUARTER;
		/// <summary>The default division for the default meter.</summary>
		public const int DEFAULT_DIVISION = 8;

		/// <summary>
		/// A quarter note is 480 ticks, which is 32 128ths, so one 128th is 480 / 32 = 15 ticks.
		/// </summary>
		public const int N128DURATION = 15; //15 midi ticks for a 128th note with PPQN=480;
		public const int PPQN = 480;

		private static Random _random = new Random();

		public MidiService(ChordService chordService, Settings settings)
		{
			_chordService = chordService;
			_settings = settings;
		}

		public void MidiToStyle(Song song, string midiFile, Dictionary<int,Tuple<SectionType,EventChord>> map)
		{
			var midi = new MidiFile(midiFile, false);
			if (midi.FileFormat != 1) {
				throw new ArgumentException("Support only multi track format");
			}
			int ticksPerQuarterNote = midi.DeltaTicksPerQuarterNote;
			FillSongMetaData(song, midi);
			song.Accompaniment.Clear();
			song.AddOrReplaceAccompaniment(new Track() { Type = TrackType.Default }, -1, true);

			var track = song.Accompaniment[0];
			// Ticks per 128th note, taken from the file's own resolution; at 480 ticks per quarter
			// this is 480 * 4 / 128 = 15.
			var multiply = ticksPerQuarterNote * (4f / 128f);
			// Ticks per bar, using the first main section's bar width; every chord bar in the file
			// is measured with this one width.
			var barWidth = song.Main.Sections[0].BarWidthIn128th(song.Main) * multiply;

			// Only the track holding the most events is read; ties keep the earlier track.
			var eventCollection = midi.Events[0];
			foreach (var midiEvents in midi.Events) {
				if (midiEvents.Count > eventCollection.Count) {
					eventCollection = midiEvents;
				}
			}

			int octave;
			var octaveSection = 0;

			// Each map key is the bar number of the source file whose notes become a new one-bar
			// style section of the mapped type, read against the mapped chord.
			foreach (var chordIndex in map.Keys) {
				var section = new Section { Type = map[chordIndex].Item1};
				section.Bars = 1;
				track.Sections.Add(section);

				// i is never changed, so every imported event is placed in bar 0 of its one-bar
				// section.
				int i = 0;

				var eventChord = map[chordIndex].Item2;

				foreach (MidiEvent midiEvent in eventCollection) {
					if (midiEvent is PatchChangeEvent) {
						var patch = (PatchChangeEvent)midiEvent;
						// Patch changes are applied on every pass over the events, so the last
						// patch change in the track sets the instrument.
						track.Instrument = (byte)patch.Patch;
					}

					if (midiEvent is NoteOnEvent) {
						NoteOnEvent midiNote = (NoteOnEvent)midiEvent;
						// A note-on with velocity 0 acts as a note-off in MIDI and is skipped.
						if (midiNote.Velocity != 0) {

							if ((int) (midiNote.AbsoluteTime / barWidth) == chordIndex) {
								// Start is the offset inside the bar and duration the note length,
								// both in 128ths; e.g. at 15 ticks per 128th and 1920 ticks per
								// bar, tick 4000 gives start (4000 % 1920) / 15 = 10.
								var note = new Event((int) (midiNote.AbsoluteTime % barWidth / multiply), (int) (midiNote.NoteLength / multiply), i);

								// Looks for the first formula entry whose pitch class equals the
								// note's pitch class and stores its index rather than the pitch.
								// Negative entries are first raised by octaves into 0 to 11; e.g.
								// in a formula [0, 4, 7], MIDI note 64 (64 % 12 = 4) becomes index
								// 1.
								for (var j = 0; j < eventChord.Formula.Length; j++) {
									var cn = (int) eventChord.Formula[j];
									while (cn < 0) {
										cn += 12;
									}

									if (cn % 12 == midiNote.NoteNumber % 12) {
										note.Note = j;
										break;
									}
								}
							
								// octaveSection stays 0, so the octave is simply the MIDI octave,
								// e.g. 64 / 12 = 5.
								octave = midiNote.NoteNumber / 12;
								if (note.Note == null)
									throw new ArgumentException($"Invalid chord value: {midiNote.NoteNumber}={Semitone.ParseNote(midiNote.NoteNumber, AccidentalType.Sharp)}");
								note.Octave = octave + octaveSection;
								note.Velocity = midiNote.Velocity;

								// A note whose pitch class equals the chord root is flagged as
								// bass and dropped one octave.
								if (eventChord.Root.Equals(Semitone.ParseNote(midiNote.NoteNumber % 12, AccidentalType.Sharp))) {
									note.Bass = true;
									note.Octave--;
								}

								section.AddEvent(note);
							}
						}
					}
				}
			}
		}

		public void MidiToSolo(Song song, string midiFile)
		{
			var midi = new MidiFile(midiFile, false);
			if (midi.FileFormat != 1) {
				throw new ArgumentException("Support only multi track format");
			}
			int ticksPerQuarterNote = midi.DeltaTicksPerQuarterNote;
			FillSongMetaData(song, midi);
			song.Solo.Sections.Clear();
			song.Solo.Sections.Add(new Section());

			var section = song.Solo.Sections[0];
			var multiply = ticksPerQuarterNote * (4f / 128f);
			// Solo bars use the width of the freshly added empty section, measured against the
			// main track.
			var barWidth = section.BarWidthIn128th(song.Main) * multiply;

			int maxBar = 1;

			var eventCollection = midi.Events[0];
			foreach (var midiEvents in midi.Events) {
				if (midiEvents.Count > eventCollection.Count) {
					eventCollection = midiEvents;
				}
			}

			foreach (MidiEvent midiEvent in eventCollection) {
				if (midiEvent is PatchChangeEvent) {
					var patch = (PatchChangeEvent) midiEvent;
					song.Solo.Instrument = (byte) patch.Patch;
				}

				if (midiEvent is NoteOnEvent) {
					NoteOnEvent midiNote = (NoteOnEvent) midiEvent;
					if (midiNote.Velocity != 0) {
						// Unlike the style import, each note keeps its real bar number and its raw
						// MIDI pitch.
						var bar = (int)(midiNote.AbsoluteTime / barWidth);
						Event note = new Event((int) (midiNote.AbsoluteTime % barWidth / multiply), (int) (midiNote.NoteLength / multiply), bar);
						note.Note = midiNote.NoteNumber;
						note.Velocity = midiNote.Velocity;
						section.AddEvent(note);
						// Bars becomes one past the highest bar holding a note, and never less
						// than 1; a note in bar 2 gives 3 bars.
						maxBar = Math.Max(maxBar, bar + 1);
					}
				}
			}

			section.Bars = maxBar;
		}

		private void FillSongMetaData(Song song, MidiFile midi) {
			// Only the first track is scanned; when several events of a kind occur, the last one
			// wins.
			foreach (var midiEvent in midi.Events[0]) {
				if (midiEvent is TimeSignatureEvent) {
					var metric = (TimeSignatureEvent)midiEvent;
					// The time signature text is split on '/', e.g. "3/4" gives numerator 3 and
					// denominator 4.
					song.Main.Numerator = Int32.Parse(metric.TimeSignature.Split('/')[0]);
					song.Main.Denumerator = Int32.Parse(metric.TimeSignature.Split('/')[1]);
				} else if (midiEvent is TempoEvent) {
					song.Main.Tempo = (int) ((TempoEvent) midiEvent).Tempo;
				}
			}
		}

		/// <summary>Creates a midi event collection for the whole song.</summary>
		public MidiEventCollection SaveSong(Song song, bool startMetronomeOnly = false, bool noVolumeChanges = false) {
			var main = song.Main;
			// Tempo falls back from the player settings, to the song, to 120 bpm.
			var tempoOrDefault = song.PlayerSettings.Tempo ?? song.Main.Tempo ?? 120;
			var collection = new MidiEventCollection(1, PPQN);
			// MIDI stores the denominator as a power of two, so 8 is written as log2(8) = 3. 24
			// and 8 are the clocks per click and the 32nds per quarter.
			collection.AddEvent(new TimeSignatureEvent(0, main.Numerator, (int)(Math.Log(main.Denumerator) / Math.Log(2)), 24, 8), 0);
			// Microseconds per quarter note, e.g. 60000000 / 120 = 500000.
			collection.AddEvent(new TempoEvent(60000000 / tempoOrDefault, 0), 0);
			// songLength caps every note below so that nothing sounds past the end of the song.
			var songLength = song.GetLength(tempoOrDefault, N128DURATION);
			var n128_duration = N128DURATION;
			// Count-in mode writes one bar of metronome and nothing else.
			if (startMetronomeOnly) {
				CreateMetronome(collection, song.Main, 1, _settings.MetronomeCountInSound);
				return collection;
			}

			if (song.Solo != null && song.Solo.Sections.Count > 0 && song.Solo.Sections[0].Bars > 0) {
				GenerateSoloTrack(song.Solo, noVolumeChanges, collection, main, n128_duration, songLength);
			}
			foreach (var track in song.Accompaniment) {
				if (track.Type == TrackType.Solo) {
					GenerateSoloTrack(track, noVolumeChanges, collection, main, n128_duration, songLength);
				}
				else {
					var start = 0;
					// Drum tracks always use MIDI channel 10; other tracks map their zero-based
					// Channel to NAudio's 1-based channels. The channel number is also used as the
					// index of the track inside the collection.
					var channel = track.Type == TrackType.Drumset ? 10 : track.Channel + 1;
					collection.AddEvent(new PatchChangeEvent(0, channel, track.Instrument), channel);
					collection.AddEvent(new ControlChangeEvent(0, channel, MidiController.ReverbDepth, 38), channel);
					if (!noVolumeChanges) {
						// Track volume is clamped at 1 and scaled to the 0 to 127 controller
						// range.
						collection.AddEvent(new ControlChangeEvent(0, channel, MidiController.MainVolume, (int)(127 * Math.Min(1f, track.Volume))), channel);
					}
					// start accumulates, in ticks, where each main section begins; each section
					// advances it by its bar width times its bar count.
					for (int s = 0; s < main.Sections.Count; s++) {
						Section mainSection = main.Sections[s];
						var mainBarWidth = mainSection.BarWidthIn128th(main) * n128_duration;
						if (track.Type == TrackType.Drumset) {
							// The map gives, for each bar of this main section, the style section
							// and the bar inside it to play; drum notes are copied straight from
							// that bar.
							var map = CreateSectionMap(track, mainSection.Bars, mainSection.Type);
							for (var m = 0; m < map.Count; m++) {
								var section = map[m].Item1;
								var bar = map[m].Item2;
								var sectionStart = start + (m * mainBarWidth);

								foreach (var note in section.Items) {
									if (note.Bar != bar)
										continue;

									var time = sectionStart + n128_duration * note.Start;
									var duration = n128_duration * note.Duration;
									// When a note would end after the song, its duration is cut;
									// e.g. songLength 3840, time 3800 and duration 120 give
									// overTime -80, so the duration becomes 40.
									var overTime = songLength - (time + duration);
									if (overTime < 0) {
										duration = Math.Max(0, duration + overTime);
									}
									if (time > -1) {
										collection.AddEvent(new NoteOnEvent((long)time, channel, note.Note.Value, note.Velocity, 0), channel);
										collection.AddEvent(new NoteEvent((long)time + duration, channel, MidiCommandCode.NoteOff, note.Note.Value, 0), channel);
									}
								}
							}
						} else if (track.Type == TrackType.Default) {
							var map = CreateSectionMap(track, mainSection.Bars, mainSection.Type);

							EventChord lastChord = null;
							// Every chord event of the main section is voiced with the style bar
							// mapped to the chord's bar; bars missing from the map are logged and
							// skipped.
							foreach (var eventItem in mainSection.Items) {
								if (!map.ContainsKey(eventItem.Bar)) {
									Logger.Error($"Shifted bar: {eventItem.Bar}:{mainSection.Bars}");
									continue;
								}
								var section = map[eventItem.Bar].Item1;
								var sectionBar = map[eventItem.Bar].Item2;
								
								// The chord is asked for one more formula entry than the highest
								// note index used by the style section; indexes 0 to 3 ask for 4
								// entries.
								var chordFormula = (section.Items.Count == 0 ? 0 : section.Items.Max(t => t.Note ?? 0)) + 1;
												  
								var chordDescriptor = _chordService.FindById(eventItem.Chord.Id);
								if (chordDescriptor == null) {
									throw new ArgumentException("Invalid chord: " + eventItem.Chord.Id);
								}
								EventChord chord = chordDescriptor.ToEventChord(eventItem.Chord, chordFormula);

								var chordEventDuration = n128_duration * eventItem.Duration;
								var chordEventStart = start + eventItem.Bar * mainBarWidth + n128_duration * eventItem.Start;
								// Voice leading: if the new chord's lowest formula value is more
								// than 8 semitones from the previous chord's, a copy is shifted an
								// octave toward it. E.g. previous minimum 0 and new minimum 10
								// differ by 10, so the copy moves down 12 to -2.
								if (lastChord != null) {
									var lastLowestNote = lastChord.Formula.Min();
									var chordlowestNote = chord.Formula.Min() - lastLowestNote;
									if (Math.Abs(chordlowestNote) > 8) {
										chord = chord.Copy();
										chord.ShiftFormula(chordlowestNote > 0 ? -12 : 12);
									}
								}
								lastChord = chord;
								foreach (var note in section.Items) {
									if (note.Bar != sectionBar)
										continue;

									var time = chordEventStart + n128_duration * note.Start;
									var duration = note.Duration * n128_duration;
									var overTime = songLength - (time + duration);
									if (overTime < 0) {
										duration = Math.Max(0, duration + overTime);
									}
									// Only style notes that start before the chord event ends are
									// played; their length is limited only by the song end, not by
									// the chord end.
									if (time < chordEventStart + chordEventDuration) {
										// Passing the collection, channel and time lets
										// GetNoteForIndex move the note up an octave when that
										// pitch is already sounding at the same moment.
										var noteValue = GetNoteForIndex(note, chord, collection, channel, time);
										if (noteValue != -1) {
											collection.AddEvent(new NoteOnEvent((long)time, channel, noteValue, note.Velocity, 0), channel);
											collection.AddEvent(new NoteEvent((long)(time + duration), channel, MidiCommandCode.NoteOff, noteValue, 0), channel);
										}
									}
								}
							}
						}

						//make empty bars
						float emptyTime = 0;
						// A silent note 0 with velocity 0 spans the whole section, so the track
						// keeps the section's full length even where no note sounds.
						var barsWidth = mainBarWidth * mainSection.Bars;
						if (barsWidth > 0) {
							collection.AddEvent(new NoteOnEvent((long)(start + (int)emptyTime), channel, 0, 0, 0), channel);
							collection.AddEvent(new NoteEvent((long)(start + (int)(emptyTime + barsWidth)), channel, MidiCommandCode.NoteOff, 0, 0), channel);
						}

						start += mainBarWidth * mainSection.Bars;
					}
					channel++;
				}
			}

			if (song.PlayerSettings.Metronome)
				CreateMetronome(collection, song.Main);
			return collection;
		}

		/// <summary>
		/// Works like the drum path of SaveSong, except that it walks the sections of songTrack and
		/// plays stored notes as raw pitches on the track's own channel.
		/// </summary>
		private void GenerateSoloTrack(Track track, bool noVolumeChanges, MidiEventCollection collection, Track songTrack, int n128_duration, int songLength) {
			var start = 0;
			var channel = track.Channel + 1;
			collection.AddEvent(new PatchChangeEvent(0, channel, track.Instrument), channel);
			collection.AddEvent(new ControlChangeEvent(0, channel, MidiController.ReverbDepth, 38), channel);
			if (!noVolumeChanges) {
				collection.AddEvent(new ControlChangeEvent(0, channel, MidiController.MainVolume, (int)(127 * Math.Min(1f, track.Volume))), channel);
			}
			for (int s = 0; s < songTrack.Sections.Count; s++) {
				var section = songTrack.Sections[s];
				// The solo track's style sections are mapped onto each song section using that
				// section's bar count and type.
				var mainSection = CreateSectionMap(track, section.Bars, section.Type);
				var mainBarWidth = section.BarWidthIn128th(songTrack) * n128_duration;
				for (var m = 0; m < mainSection.Count; m++) {
					var eventSection = mainSection[m].Item1;
					var bar = mainSection[m].Item2;
					var sectionStart = start + (m * mainBarWidth);

					foreach (var note in eventSection.Items) {
						if (note.Bar != bar)
							continue;

						var time = sectionStart + n128_duration * note.Start;
						var duration = n128_duration * note.Duration;
						var overTime = songLength - (time + duration);
						if (overTime < 0) {
							duration = Math.Max(0, duration + overTime);
						}
						if (time > -1) {
							collection.AddEvent(new NoteOnEvent((long)time, channel, note.Note.Value, note.Velocity, 0), channel);
							collection.AddEvent(new NoteEvent((long)time + duration, channel, MidiCommandCode.NoteOff, note.Note.Value, 0), channel);
						}
					}
				}
				float emptyTime = 0;
				var barsWidth = mainBarWidth * section.Bars;
				if (barsWidth > 0) {
					collection.AddEvent(new NoteOnEvent((long)(start + (int)emptyTime), channel, 0, 0, 0), channel);
					collection.AddEvent(new NoteEvent((long)(start + (int)(emptyTime + barsWidth)), channel, MidiCommandCode.NoteOff, 0, 0), channel);
				}
				start += mainBarWidth * section.Bars;
			}
		}

		/// <summary>
		/// Resolves a style event to a MIDI pitch under the given chord, or returns -1 when the
		/// pitch falls outside 12 to 120. The base is Octave * 12; a bass event adds the split bass
		/// or the root, and any other event adds the semitone of its formula index.
		/// </summary>
		public static int GetNoteForIndex(Event item, EventChord chord, MidiEventCollection collection = null, int channel = -1, int start = -1) {
			var noteIndex = item.Octave.Value * 12;

			if (item.Bass.GetValueOrDefault()) {
				noteIndex += (int)(chord.SplitBass ?? chord.Root);
			} else {
				int semitones = chord.IndexToSemitone((int)item.Note);
				// An index past the end of the formula is placed an octave higher.
				if (item.Note >= chord.Formula.Length) {
					semitones += 12;
				}
				noteIndex += semitones;
			}

			//extra hack to make the root note always below V octave.
			if (chord.Root.Note >= 0 && chord.Root.Note < 4) {
				if (item.Bass.GetValueOrDefault())
					noteIndex += 12;
			}

			if (noteIndex < 12)
				return -1;
				// While CheckNote reports the pitch already present at this channel and time, the
				// pitch is raised an octave, and the result can then exceed the 120 limit.
				if (collection != null && channel >= 0 && start >= 0) {
					while (collection.CheckNote(channel, start, noteIndex)) {
						noteIndex += 12;
					}
				}
			if (noteIndex > 120)
				return -1;
			return noteIndex;
		}

		private void CreateMetronome(MidiEventCollection collection, Track main, int? maxBars = null, bool countInSound = true) {
			// The metronome level is a percentage scaled to 0 to 127, e.g. 50 gives (int)63.5 =
			// 63.
			collection.AddEvent(new ControlChangeEvent(0, MetronomeChannel, MidiController.MainVolume, (int)(127 * (_settings.MetronomeLevel / 100f))), MetronomeChannel);

			var section = main.Sections.FirstOrDefault();
			if (section == null)
				return;
			// Despite its name this is one beat: the bar width in ticks divided by the numerator,
			// e.g. 1920 / 4 = 480.
			var barWidth = section.BarWidthIn128th(main) * N128DURATION / main.Numerator;
			int time = 0;

			// Writes one click per beat for maxBars bars, or for the main track's bar count; each
			// click lasts a full beat.
			for (var k = 0; k < (maxBars ?? main.Bars); k++) {
				for (var b = 0; b < main.Numerator; b++) {
					// The first beat of each bar uses the bell sound and the others the tick; with
					// countInSound off, every click uses note 0.
					var type = !countInSound ? 0 : b == 0 ? _settings.MetronomeBell : _settings.MetronomeTick;
					var velocity = 127;

					collection.AddEvent(new NoteOnEvent((long)time, MetronomeChannel, type, velocity, 0), MetronomeChannel);
					collection.AddEvent(new NoteEvent((long)time + barWidth, MetronomeChannel, MidiCommandCode.NoteOff, type, 0), MetronomeChannel);
					time += barWidth;
				}
			}
		}

		/// <summary>
		/// Maps every bar index 0 to totalBars - 1 to a style section and the bar inside it.
		/// SectionStart bars come first, unless the type is Intro, and SectionEnd bars come last,
		/// unless the type is Outro. The middle is filled by sections of the preferred type, or of
		/// Default when none exist, picked at random and played through bar by bar.
		/// </summary>
		public Dictionary<int, Tuple<Section, int>> CreateSectionMap(Track style, int totalBars, SectionType preferredType = SectionType.Default) {
			var result = new Dictionary<int, Tuple<Section, int>>();
			int sectionStart = 0;
			int sectionEnd = totalBars;

			if (preferredType != SectionType.Intro) {
				var sectionStartStyle = style.Sections.FirstOrDefault(t => t.Type == SectionType.SectionStart);
				if (sectionStartStyle != null) {
					// The start part is capped at totalBars; since k never reaches Bars, k % Bars
					// equals k.
					sectionStart = Math.Min(sectionStartStyle.Bars, totalBars);
					for (int k = 0; k < sectionStart; k++) {
						result[k] = new Tuple<Section, int>(sectionStartStyle, k % sectionStartStyle.Bars);
					}
				}
			}

			if (preferredType != SectionType.Outro) {
				var sectionEndStyle = style.Sections.FirstOrDefault(t => t.Type == SectionType.SectionEnd);
				if (sectionEndStyle != null) {
					sectionEnd = Math.Min(sectionEndStyle.Bars, totalBars);
					for (int k = 0; k < sectionEnd; k++) {
						// End bars are written at the tail, so on a short section they can
						// overwrite start bars.
						result[totalBars - sectionEnd + k] = new Tuple<Section, int>(sectionEndStyle, k % sectionEndStyle.Bars);
					}
					// sectionEnd now marks the first bar taken by the end part, which bounds the
					// middle fill.
					sectionEnd = totalBars - sectionEnd;
				}
			}
			var sections = style.Sections.Where(t => t.Type == preferredType).ToArray();
			if (sections.Length == 0) {
				sections = style.Sections.Where(t => t.Type == SectionType.Default).ToArray();
			}
			var selectedStyle = sections[Random(sections.Length)];
			var counter = selectedStyle.Bars;
			var bars = counter;
			// A chosen style section with no bars leaves the middle unmapped.
			if (bars <= 0) {
				return result;
			}
			// E.g. 8 bars, a 1-bar start, a 2-bar end and a 4-bar default section: bar 0 is start
			// bar 0, bars 1 to 4 are default bars 0 to 3, and bar 5 is bar 0 of a new pick. Bars 6
			// and 7 are end bars 0 and 1.
			for (int k = 0; k < sectionEnd - sectionStart; k++) {
				// Bars already filled by the start or end parts are skipped and do not use up the
				// counter.
				if (!result.ContainsKey(sectionStart + k)) {
					result[sectionStart + k] = new Tuple<Section, int>(selectedStyle, bars - counter);
					counter--;
					if (counter == 0) {
						selectedStyle = sections[Random(sections.Length)];
						counter = selectedStyle.Bars;
						bars = counter;
					}					
				}
			}

			return result;
		}

		/// <summary>
		/// Returns a value from 0 to max - 1; being virtual, a subclass can replace the random
		/// pick.
		/// </summary>
		protected virtual internal int Random(int max) {
			return _random.Next(0, max);
		}

		/// <summary>
		/// Picks SectionStart for the first bar and SectionEnd for the last bar, falling back to
		/// the first Default section for other bars or when those types are absent.
		/// </summary>
		private Section FindSectionInStylyeSection(Track style, int bar, int totalBars) {
			Section sectionStyle = null;
			if (bar == 0) {
				sectionStyle = style.Sections.FirstOrDefault(t => t.Type == SectionType.SectionStart);
			}
			else if ((totalBars - 1) == bar) {
				sectionStyle = style.Sections.FirstOrDefault(t => t.Type == SectionType.SectionEnd);
			}
			if (sectionStyle == null) {
				sectionStyle = style.Sections.FirstOrDefault(t => t.Type == SectionType.Default);
			}

			return sectionStyle;
		}

		/// <summary>Find a section in given style. If no section found with given type, find the next possible type.</summary>
		private Section FindStyleSection(Track style, Section section, Song song) {
			// Only the first main section may use an Intro section; otherwise SectionStart is
			// preferred, then Default.
			var introSection = song.Main.Sections.IndexOf(section) == 0;
			var endSection = song.Main.Sections[song.Main.Sections.Count - 1];

			Section result = null;
			if (introSection) {
				result = style.Sections.FirstOrDefault(t => t.Type == SectionType.Intro);
				if (result != null)
					return result;
			}
			result = style.Sections.FirstOrDefault(t => t.Type == SectionType.SectionStart);
			if (result != null)
				return result;
			result = style.Sections.FirstOrDefault(t => t.Type == SectionType.Default);
			if (result != null)
				return result;
			return null;
		}

		/// <summary>
		/// Exports one track, or only the given section of it, with its own time signature, tempo
		/// and patch.
		/// </summary>
		public MidiEventCollection SaveTrack(Track track, int tempo, Section section = null) {
			var channel = track.Type == TrackType.Drumset ? 10 : track.Channel + 1;
			var collection = new MidiEventCollection(1, PPQN);
			collection.AddEvent(new TimeSignatureEvent(0, track.Numerator, (int)(Math.Log(track.Denumerator) / Math.Log(2)), 24, 8), 0);
			collection.AddEvent(new TempoEvent(60000000 / tempo, 0), 0);
			collection.AddEvent(new PatchChangeEvent(0, channel, track.Instrument), channel);
			

			if (section == null) {
				//save all
				for (int k = 0; k < track.Sections.Count; k++) {
					var sectionItem = track.Sections[k];
					SaveSection(track, sectionItem, collection);
				}
			} else {
				SaveSection(track, section, collection);
			}
			return collection;
		}

		private void SaveSection(Track track, Section section, MidiEventCollection collection) {
			var channel = track.Type == TrackType.Drumset ? 10 : track.Channel + 1;
			int multiply = N128DURATION;
			int barWidth = section.BarWidthIn128th(track);

			// The item ending latest, measured in 128ths from the section start, decides where the
			// closing silent padding begins.
			var  maxSectionNote = section.Items.OrderBy(t => t.Bar * barWidth + t.Start + t.Duration).LastOrDefault();

			for (var k = 0; k < section.Items.Count; k++) {
				var item = section.Items[k];

				int basenote = 60;

				var chord = item.Chord;
				int startbarm = 0;

				if (item.Chord != null) {
					// Chord items sound every formula offset above base note 60, and are placed by
					// Start alone without a bar offset.
					foreach (var chordNote in item.Chord.Formula) {
						int startm = (int)multiply * (int)item.Start;
						collection.AddEvent(new NoteOnEvent(startbarm + startm, channel, basenote + chordNote, DefaultVelocity, 0), channel);

						int durm = (int)multiply * (int)item.Duration;
						collection.AddEvent(new NoteEvent(startbarm + startm + durm, channel, MidiCommandCode.NoteOff, basenote + chordNote, DefaultVelocity), channel);
					}
				}
				if (item.Note != null) {
					// Note items are placed at their bar times bar width plus Start, converted to
					// ticks at 15 per 128th.
					int start = (int)multiply * ((int)item.Bar * barWidth + (int)item.Start);
					collection.AddEvent(new NoteOnEvent(startbarm + start, channel, (int)item.Note, item.Velocity, 0), channel);
					int dur = (int)multiply * (int)item.Duration;
					collection.AddEvent(new NoteEvent(startbarm + start + dur, channel, MidiCommandCode.NoteOff, (int)item.Note, item.Velocity), channel);
				}
			}

			//make empty bars
			int time = 0;
			var barsWidth = barWidth;
			int maxSectionNoteValue = 0;
			if (maxSectionNote != null) {
				maxSectionNoteValue = maxSectionNote.Bar * barWidth + maxSectionNote.Start + maxSectionNote.Duration;
			}
			else {
				maxSectionNoteValue = 0;
			}
			// The padding covers the span from the last note's end to the section end; e.g. 2 bars
			// of 128 with the last note ending at 200 give 56 128ths, from tick 3000 to 3840.
			barsWidth = barWidth * section.Bars - maxSectionNoteValue;

			time = maxSectionNoteValue;
			if (barsWidth > 0) {
				collection.AddEvent(new NoteOnEvent((long)(multiply * time), channel, 0, 0, 0), channel);
				collection.AddEvent(new NoteEvent((long)(multiply * (time + barsWidth)), channel, MidiCommandCode.NoteOff, 0, 0), channel);
			}
		}

		public MidiEventCollection PlayChordForFormula(int[] formula) {
			// Previews use 120 ticks per quarter; every chord tone starts at 0 and stops at 240,
			// two quarter notes later.
			var collection = new MidiEventCollection(1, 120);
			for (var k = 0; k < formula.Length; k++) {
				collection.AddEvent(new NoteOnEvent(0, 1, formula[k] + NoteOnEvent.c, DefaultVelocity, 0), 1);
			}
			for (var k = 0; k < formula.Length; k++) {
				collection.AddEvent(new NoteEvent(240, 1, MidiCommandCode.NoteOff, formula[k] + NoteOnEvent.c, DefaultVelocity), 1);
			}
			return collection;
		}

		public MidiEventCollection PlayArpegioForFormula(int[] formula) {
			var collection = new MidiEventCollection(1, 120);
			for (var k = 0; k < formula.Length; k++) {
				// Each tone starts 120 ticks, one quarter note, after the previous one and lasts
				// one quarter note.
				collection.AddEvent(new NoteOnEvent(k * 120, 1, formula[k] + NoteOnEvent.c, DefaultVelocity, 0), 1);
				collection.AddEvent(new NoteEvent(120 + k * 120, 1, MidiCommandCode.NoteOff, formula[k] + NoteOnEvent.c, DefaultVelocity), 1);
			}
			return collection;
		}
	}
}
