/*
 * Converts between pitch values, diatonic staff positions (seven per octave), accidentals and
 * note-name strings in several naming systems. The static Notation property picks a naming system
 * and rebuilds the shared static name tables (plain, sharp, flat and a 12-slot pitch-class table)
 * that GetNoteName and its obsolete overload read, so every later name lookup in the process
 * follows the last assignment. Staff and pitch conversions go through staffNotes, the semitone
 * offsets of the seven natural notes, searched with Array.BinarySearch, which yields a negative
 * result for pitches that are not naturals. AccidentalToOffset and OffsetToAccidental map
 * accidentals to and from signed offsets from -4 to 4.
 */
using System;
using System.Collections.Generic;

namespace Zendelix.Services
{
	public class NoteService
	{
		/// <summary>
		/// Each notation table lists seven names in staff order starting at C, so staff position
		/// 0–6 indexes it directly.
		/// </summary>
		static readonly string[] ENGLIH_NOTATION_NOTES = new string[] { "C", "D", "E", "F", "G", "A", "B" };
		static readonly string[] NUMBERS_NOTATION_NOTES = new string[] { "1", "2", "3", "4", "5", "6", "7" };
		static readonly string[] CHINESE_NUMBERS_NOTES = new string[] { "一", "二", "三", "四", "五", "六", "七" };
		static readonly string[] KOREAN_NOTATION_NOTES = new string[] { "도", "레", "미", "파", "솔", "라", "시" };
		static readonly string[] ITALIAN_NOTATION_NOTES = new string[] { "Do", "Re", "Mi", "Fa", "Sol", "La", "Si" };
		static readonly string[] FRENCH_NOTATION_NOTES = new string[] { "Do", "Ré", "Mi", "Fa", "Sol", "La", "Si" };
		static readonly string[] RUSSIAN_NOTATION_NOTES = new string[] { "До", "Ре", "Ми", "Фа", "Соль", "Ля", "Си" };
		static readonly string[] INDIAN_HINDUSTANI_NOTES = new string[] { "Sa", "Re", "Ga", "ma", "Pa", "Dha", "Ni" };
		static readonly string[] INDIAN_HINDUSTANI_FLATS_SHARPS = new string[] { "r", "g", "G", "M", "d", "dha", "n" };
		static readonly string[] GERMAN_NOTATION_NOTES = new string[] { "C", "D", "E", "F", "G", "A", "H" };
		/// <summary>
		/// German flats and sharps are whole names rather than a plain name plus a sign, so the
		/// setter copies these tables instead of building them.
		/// </summary>
		static readonly string[] GERMAN_NOTATION_FLATS = new string[] { "Ces", "Des", "Es", "Fes", "Ges", "As", "B" };
		static readonly string[] GERMAN_NOTATION_SHARPS = new string[] { "Cis", "Dis", "Eis", "Fis", "Gis", "Ais", "His" };

		static readonly string[] JAPANESE_NOTATION_NOTES = new string[] { "ハ", "ニ", "ホ", "ヘ", "ト", "イ", "ロ" };
		/// <summary>
		/// Japanese signs go before the note name; the setter passes isPrefixed = true for them.
		/// </summary>
		static readonly string JAPANESE_NOTATION_SHARP = "嬰";
		static readonly string JAPANESE_NOTATION_FLAT = "変";


		public static string SHARP = "#";
		public static string FLAT = "b";
		/// <summary>
		/// Computed once when the type initializes, so a later change to FLAT does not change
		/// DOUBLEFLAT.
		/// </summary>
		public static string DOUBLEFLAT = FLAT + FLAT;
		public static string DOUBLESHARP = "x";

		/// <summary>
		/// Backing field for Notation; the name tables below only hold values after the setter has
		/// run.
		/// </summary>
		static Notation notation = Notation.English;

		/// <summary>
		/// Twelve entries indexed by pitch class; black-key slots hold a "sharp/flat" pair such as
		/// "C#/Db".
		/// </summary>
		static string[] notationNotes;
		static string[] notationPlainNotes;
		static string[] notationFlats;
		static string[] notationSharps;

		/// <summary>
		/// True when notationSharps and notationFlats already carry one accidental as a whole name,
		/// so GetNoteName adds only one more sign for double and triple accidentals.
		/// </summary>
		static bool notationHasCustomSharpFlat = false;

		/// <summary>
		/// Must stay sorted ascending because every lookup uses Array.BinarySearch; the index found
		/// is the staff position of the natural.
		/// </summary>
		static int[] staffNotes = new int[] { 0, 2, 4, 5, 7, 9, 11 };
		public static int[] majorCircleOfFifths = new int[] { 0, 7, 2, 9, 4, 11, 6, 1, 8, 3, 10, 5 };
		/// <summary>
		/// Entry i is the relative minor of the major entry at i, which is the major table shifted
		/// by three places: index 0 gives C major (0) and A minor (9).
		/// </summary>
		public static int[] minorCircleOfFifths = new int[] { 9, 4, 11, 6, 1, 8, 3, 10, 5, 0, 7, 2 };

		/// <summary>
		/// Indexed by semitone distance, as read by ToIntervalName.
		/// </summary>
		static string[] intervalNames =
			new string[] { "U", "m2", "M2", "m3", "M3", "P4", "TT", "P5", "m6", "M6", "m7", "M7", "P8", "m9", "M9", "m10", "M10", "P11", "TT8", "P12", "m13", "M13", "m14", "M14", "P15", "m16", "M16", "m17", "M18" };

		static NoteService()
		{
			// Setting through the property fills the name tables, which are null until the setter
			// runs.
			Notation = Notation.English;
		}

		public int FirstSharps = 7;
		public int FirstFlats = -7;


		/// <summary>
		/// The best way to get notename as ASCII from a known pitch immediately. Used for MIDI, LilyPond, etc.
		/// </summary>
		/// <returns>The notename as ASCII.</returns>
		/// <param name="semitone">Semitone.</param>
		public static string GetNoteNameAsAscii(Semitone semitone)
		{
			// GetNoteName builds the name in the current notation, and NotesToAscii turns its sign
			// symbols into ASCII ones.
			return NotesToAscii(GetNoteName(semitone));
		}

		public static string NotesToAscii(string name)
		{
			// The double flat is replaced before the single flat so the pair maps to "bb" as one
			// unit; with the default symbols every replacement leaves the text unchanged.
			return name.Replace(DOUBLEFLAT, "bb").Replace(FLAT, "b")
				.Replace(DOUBLESHARP, "x").Replace(SHARP, "#");
		}

		/// <summary>
		/// Determines whether the accidental is sharp.
		/// </summary>
		/// <returns><c>true</c> if is sharp the specified accidental; otherwise, <c>false</c>.</returns>
		/// <param name="accidental">Accidental.</param>
		public static bool IsSharp(AccidentalType? accidental)
		{
			// Null gives false, as do Default and every flat type.
			if (accidental == null)
				return false;
			return accidental == AccidentalType.Sharp
				|| accidental == AccidentalType.DoubleSharp
				|| accidental == AccidentalType.TripleSharp
				|| accidental == AccidentalType.QuadrupleSharp;
		}

		/// <summary>
		/// Determines whether the accidental is flat.
		/// </summary>
		/// <returns><c>true</c> if is flat the specified accidental; otherwise, <c>false</c>.</returns>
		/// <param name="accidental">Accidental.</param>
		public static bool IsFlat(AccidentalType? accidental)
		{
			if (accidental == null)
				return false;
			return accidental == AccidentalType.Flat
				|| accidental == AccidentalType.DoubleFlat
				|| accidental == AccidentalType.TripleFlat
				|| accidental == AccidentalType.QuadrupleFlat;
		}

		/// <summary>
		/// Gets the note name.
		/// </summary>
		/// <returns>The note name.</returns>
		/// <param name="semitone">Semitone.</param>
		/// <param name="truncate">If truncate, or not.</param>
		public static string GetNoteName(Semitone semitone, int truncate = -1)
		{
			// The value is reduced mod 12 and must be one of the natural pitches in staffNotes; a
			// black-key value gives a negative index and the method returns null.
			int index = semitoneToNote(semitone.Note % 12);
			if (index < 0)
				// It did not fit in staffNotes.
				return null;
			string plainNotename = notationPlainNotes[index];
			// Any truncate of zero or more keeps at most two characters (Russian "Соль" becomes
			// "Со"), but only on this plain-name return; the accidental branches below use the
			// full name.
			if (truncate > -1)
				plainNotename = plainNotename.Substring(0, Math.Min(plainNotename.Length, 2));
			if (semitone.Accidental == null || semitone.Accidental == AccidentalType.Default)
				return plainNotename;
			// For English, D with DoubleFlat gives "D" + "bb" = "Dbb", and TripleSharp gives
			// "Dx#". With custom tables the one-accidental whole name is extended, so German D
			// with DoubleFlat gives "Des" + "b". Quadruple accidentals always use the plain name
			// plus two double signs.
			switch (semitone.Accidental)
			{
				// quadruple-flat and quadruple-sharp, for weird microtonal systems.
				case AccidentalType.QuadrupleSharp: return notationPlainNotes[index] + DOUBLESHARP + DOUBLESHARP;
				case AccidentalType.QuadrupleFlat: return notationPlainNotes[index] + DOUBLEFLAT + DOUBLEFLAT;
				// triple-flat and triple-sharp, for weird microtonal systems.
				case AccidentalType.TripleFlat: return notationHasCustomSharpFlat ? notationFlats[index] + DOUBLEFLAT : notationPlainNotes[index] + DOUBLEFLAT + FLAT;
				case AccidentalType.TripleSharp: return notationHasCustomSharpFlat ? notationSharps[index] + DOUBLESHARP : notationPlainNotes[index] + DOUBLESHARP + SHARP;

				// double-flat and double-sharp
				case AccidentalType.DoubleFlat: return notationHasCustomSharpFlat ? notationFlats[index] + FLAT : notationPlainNotes[index] + DOUBLEFLAT;
				case AccidentalType.DoubleSharp: return notationHasCustomSharpFlat ? notationSharps[index] + SHARP : notationPlainNotes[index] + DOUBLESHARP;

				case AccidentalType.Sharp: return notationSharps [index];
				case AccidentalType.Flat: return notationFlats [index];
			}
			// Reached by enum values that have no case above.
			throw new ArgumentException ("Invalid accidental type: " + semitone.Accidental.ToString ());
		}

		[Obsolete]
		public static string GetNoteName(int semitone, AccidentalType? noteAccidental, AccidentalType? type)
		{
			// Indexes the 12-slot table by integer pitch; black keys split on '/' into sharp and
			// flat spellings, and noteAccidental Flat picks the flat one while anything else picks
			// the sharp one.
			string plainNotes = notationNotes[semitone % 12];
			string[] noteSplit = plainNotes.Split('/');

			string plainNotename;

			switch (noteSplit.Length)
			{
				case 1:
					plainNotename = noteSplit[0];
					break;
				default:
					if (noteAccidental.HasValue)
					{
						switch (noteAccidental.Value)
						{
							case AccidentalType.Sharp:
								plainNotename = noteSplit[0];
								break;
							case AccidentalType.Flat:
								plainNotename = noteSplit[1];
								break;
							default:
								plainNotename = noteSplit[0];
								break;
						}
					}
					else
						plainNotename = noteSplit[0];
					break;
			}

			// With no type the chosen spelling is returned unchanged; otherwise the generic sign
			// symbols are appended to it.
			if (type == null)
				return plainNotename;
			switch (type.Value)
			{
				// quadruple-flat and quadruple-sharp, for weird microtonal systems.
				case AccidentalType.QuadrupleFlat: return plainNotename + DOUBLEFLAT + DOUBLEFLAT;
				case AccidentalType.QuadrupleSharp: return plainNotename + DOUBLESHARP + DOUBLESHARP;
				// triple-flat and triple-sharp, for weird microtonal systems.
				case AccidentalType.TripleFlat: return plainNotename + DOUBLEFLAT + FLAT;
				case AccidentalType.TripleSharp: return plainNotename + DOUBLESHARP + SHARP;
				// double-flat and double-sharp
				case AccidentalType.DoubleFlat: return plainNotename + DOUBLEFLAT;
				case AccidentalType.DoubleSharp: return plainNotename + DOUBLESHARP;
				case AccidentalType.Sharp: return plainNotename + SHARP;
				case AccidentalType.Flat: return plainNotename + FLAT;
			}
			throw new ArgumentException("Invalid accidental type: " + type.ToString());
		}

		/// <summary>
		/// Adjusts with (-1, 0, 1 will be) Circle of 5th, in relative positions.
		/// </summary>
		/// <returns>The position from circle of 5ths.</returns>
		/// <param name="isMajor">If set to <c>true</c> is major.</param>
		/// <param name="rootPosition">Root position.</param>
		/// <param name="adjustment">Adjustment.</param>
		public static int getPositionFromCircleOf5ths(bool isMajor, int rootPosition, int? adjustment)
		{
			// Finds the root's place in the chosen circle, moves adjustment steps (positive toward
			// sharps), wraps, and returns the pitch class there. Example: major, root 0,
			// adjustment 1 gives index 1, which is 7; adjustment -1 gives -1 + 12 = 11, which is
			// 5.
			int[] origin = isMajor ? majorCircleOfFifths : minorCircleOfFifths;
			int index = 0;
			for (; index < origin.Length; index++)
				if (origin[index] == rootPosition)
					break;

			// A null adjustment makes the sum null, so GetValueOrDefault gives 0 and the first
			// circle entry is returned. A root not in the circle leaves index at 12 before the
			// adjustment.
			rootPosition = (index + adjustment).GetValueOrDefault();

			// safety for all index values
			if (rootPosition < 0)
				rootPosition += 12;
			if (rootPosition > 11)
				rootPosition -= 12;

			if (rootPosition > origin.Length - 1)
				throw new ArgumentException("Incorrect index: " + rootPosition.ToString() + ", " + isMajor.ToString() + ", " + adjustment.ToString());
			return origin[rootPosition];
		}

		/// <summary>
		/// Returns the staff position of the natural that the given accidental modifies to reach
		/// this pitch. Flat searches one semitone up: pitch 1 with Flat finds 2, position 1,
		/// spelled as D flat. Sharp searches one down: pitch 1 finds 0, C sharp. The result is
		/// negative when no natural fits, and -1 for other accidental types.
		/// </summary>
		public static int transformIndexToNote(int index, AccidentalType useAccidental)
		{
			int ret = -1;
			switch (useAccidental)
			{
				case AccidentalType.Flat:
					ret = Array.BinarySearch(staffNotes, index + 1);
					break;
				case AccidentalType.DoubleFlat:
					ret = Array.BinarySearch(staffNotes, index + 2);
					break;
				case AccidentalType.Sharp:
					ret = Array.BinarySearch(staffNotes, index - 1);
					break;
				case AccidentalType.DoubleSharp:
					ret = Array.BinarySearch(staffNotes, index - 2);
					break;
			}
			return ret;
		}

		// this gives you index only if note matches. Does not work with any accidental offset.
		public static int semitoneToNote(int semitone)
		{
			// Negative input stays negative after % and gives a negative result.
			return Array.BinarySearch(staffNotes, semitone % 12);
		}

		public static AccidentalType GetAccidentalForNote(int note, int expectedSemitone, AccidentalType preferred)
		{
			// The offset is measured from the note already moved by preferred: staff 3 (F) with
			// Default and expected 6 gives 6 - 5 = 1, Sharp; with preferred Sharp it gives 0,
			// Default. Differences outside -4..4 throw.
			return OffsetToAccidental(expectedSemitone - NoteToSemitone(note, preferred));
		}

		public static AccidentalType GetAccidentalForAccidentalPosition(AccidentalPosition currentNote,
			AccidentalPosition previousNote, int intervals, bool isDescending)
		{
			// Compares the expected interval (negated when descending) with the actual difference
			// of positions and folds the gap once by 12 toward the range -3..3. Example: rawDiff
			// -10 and interval 1 give 11, which folds to -1, Flat. If the folded value is outside
			// -4..4, OffsetToAccidental throws.
			var rawDiff = currentNote.Position - previousNote.Position;
			intervals = isDescending ? -intervals : intervals;
			var diff = intervals - rawDiff;
			if (diff > 3) diff -= 12;
			if (diff < -3) diff += 12;
			return OffsetToAccidental(diff);
		}
		public static AccidentalType GetAccidentalForNote(Semitone currentNote,
			Semitone previousNote, int intervals, bool isDescending = false)
		{
			// Works the same way on Semitone values: from 0 to 2 with interval 3 ascending gives
			// diff 1, Sharp.
			var rawDiff = currentNote.Value - previousNote.Value;
			intervals = isDescending ? -intervals : intervals;
			var diff = intervals - rawDiff;
			if (diff > 3) diff -= 12;
			if (diff < -3) diff += 12;
			return OffsetToAccidental(diff);
		}

		public static string ToIntervalName(AccidentalPosition ap)
		{
			// Position is zero-based, so Position 3 with Sharp gives "A4" and with DoubleFlat
			// gives "d4".
			if (ap.Accidental == AccidentalType.Sharp)
				return "A" + (ap.Position + 1).ToString ();
			if (ap.Accidental == AccidentalType.DoubleFlat)
				return "d" + (ap.Position + 1).ToString ();
			// Other accidentals become a semitone count through ToSemitone and are looked up in
			// intervalNames; counts past the table give null.
			var i = new AccidentalPosition (ap.Position, ap.Accidental).ToSemitone ();
			if (intervalNames.Length <= i)
				return null;
			return intervalNames [i];
		}

		public static AccidentalType OffsetToAccidental(int a)
		{
			// Inverse of AccidentalToOffset for -4..4; any other value throws.
			switch (a)
			{
				case -1: return AccidentalType.Flat;
				case -2: return AccidentalType.DoubleFlat;
				case -3: return AccidentalType.TripleFlat;
				case -4: return AccidentalType.QuadrupleFlat;
				case 0: return AccidentalType.Default;
				case 1: return AccidentalType.Sharp;
				case 2: return AccidentalType.DoubleSharp;
				case 3: return AccidentalType.TripleSharp;
				case 4: return AccidentalType.QuadrupleSharp;
			}
			throw new ArgumentException("Invalid type:" + a.ToString());
		}

		public static System.Collections.Generic.List<AccidentalPosition> ListIntervals()
		{
			var l = new List<AccidentalPosition>();
			// Steps 1 to 7 each add a plain entry, with a Flat entry first except at 3 and 7,
			// giving 12 entries: 1b, 1, 2b, 2, 3, 4b, 4, 5b, 5, 6b, 6, 7.
			for (int i = 1; i < 8; i++)
			{
				switch (i)
				{
					case 3:
					case 7:
						break;
					default:
						l.Add(new AccidentalPosition(i, AccidentalType.Flat));
						break;
				}
				l.Add(new AccidentalPosition(i));
			}
			return l;
		}

		static int FindCloseValueInFormula(int target, int[] formula)
		{
			// An empty formula returns target unchanged; on ties the first closest entry is kept.
			int cur = int.MaxValue;
			int ret = target;
			for (int i = 0; i < formula.Length; i++)
			{
				// Adding 12 before % normalizes values down to -12 into 0–11. The distance is a
				// plain difference, not circular, so 11 and 0 are 11 apart.
				int d = System.Math.Abs((12 + formula[i]) % 12 - (12 + target) % 12);
				if (d < cur)
				{
					ret = formula[i];
					cur = d;
				}
			}
			return ret;
		}

		public static int CalculateFormulaDiff(int[] a, int[] b)
		{
			// Matches only the values of a against b, so swapping the arguments can change the
			// result. Example: a = {0, 4, 7}, b = {0, 3, 7} gives 0 + 1 + 0 = 1.
			int ret = 0;
			for (int i = 0; i < a.Length; i++)
			{
				// The sum adds the pitch-class distance of each value to its closest match in b.
				int closeVal = FindCloseValueInFormula(a[i], b);
				ret += System.Math.Abs((12 + closeVal) % 12 - (12 + a[i]) % 12);
			}
			return ret;
		}

		/// <summary>
		/// Translates the semitone to a staff position with the preferred accidental.
		/// Falls back to the natural note when the preferred accidental does not fit.
		/// </summary>
		/// <returns>The accidental position.</returns>
		/// <param name="semitone">Semitone.</param>
		/// <param name="preferred">Preferred accidental.</param>
		public static AccidentalPosition SemitoneToAccidentalPosition(int semitone, AccidentalType preferred)
		{
			// Whole octaves become seven staff steps each. The method tries the natural that
			// preferred modifies, then the pitch as a natural, and throws if neither fits.
			// Example: 13 with Flat gives octave 7, pitch 1, search 2, position 8 Flat; 2 with
			// Sharp fails on 1 and falls back to position 1 Default; 1 with Default throws.
			int octaveDiff = semitone / 12 * 7;
			int pitch = semitone % 12;
			int offset = AccidentalToOffset(preferred);
			int note = Array.BinarySearch(staffNotes, (pitch - offset) % 12);
			if (note < 0)
			{
				// failed.
				note = Array.BinarySearch(staffNotes, pitch);
				if (note > -1)
					return new AccidentalPosition(octaveDiff + note, AccidentalType.Default);
				throw new ArgumentException("Invalid Semitone: " + semitone.ToString() +
					" " + preferred.ToString ());
			}
			return new AccidentalPosition(octaveDiff + note, preferred);
		}

		public static AccidentalPosition SemitoneToAccidentalPosition2(int semitone, AccidentalType preferred)
		{
			// The reverse of the method above: the natural is tried first and the preferred
			// spelling only for black keys. Example: 1 with Sharp gives position 0 Sharp; 4 with
			// Sharp gives position 2 Default.
			int octaveDiff = semitone / 12 * 7;
			int pitch = semitone % 12;
			int offset = AccidentalToOffset(preferred);
			int note = Array.BinarySearch(staffNotes, pitch % 12);
			if (note < 0)
			{
				// failed.
				note = Array.BinarySearch(staffNotes, (pitch - offset) % 12);
				if (note > -1)
					return new AccidentalPosition(octaveDiff + note, preferred);
				throw new ArgumentException("Invalid Semitone: " + semitone.ToString() +
					" " + preferred.ToString ());
			}
			return new AccidentalPosition(octaveDiff + note, AccidentalType.Default);
		}

		/// <summary>
		/// Accidentals to offset - not including multiplier.
		/// </summary>
		/// <returns>The to offset.</returns>
		/// <param name="accidental">Accidental.</param>
		public static int AccidentalToOffset(AccidentalType? accidental)
		{
			// Null gives 0; enum values without a case throw.
			int offset = 0;
			if (accidental == null)
				return 0;
			switch (accidental.Value)
			{
				case AccidentalType.Sharp:
					offset = 1;
					break;
				case AccidentalType.Flat:
					offset = -1;
					break;
				case AccidentalType.Default:
					offset = 0;
					break;
				case AccidentalType.DoubleFlat:
					offset = -2;
					break;
				case AccidentalType.DoubleSharp:
					offset += 2;
					break;
				case AccidentalType.TripleFlat:
					offset = -3;
					break;
				case AccidentalType.TripleSharp:
					offset += 3;
					break;
				case AccidentalType.QuadrupleFlat:
					offset = -4;
					break;
				case AccidentalType.QuadrupleSharp:
					offset += 4;
					break;
				default:
					throw new ArgumentException("Invalid type:" + accidental.ToString());
			}
			return offset;
		}

		/// <summary>
		/// Note to semitone within an octave.
		/// </summary>
		/// <returns>The to semitone.</returns>
		/// <param name="note">Note.</param>
		public static int noteToSemitone(int note)
		{
			// Only the pitch within the octave: note 8 gives staffNotes[1] = 2.
			return staffNotes[note % 7];
		}

		public static int NoteToSemitone(int note, AccidentalType? accidental)
		{
			// Adds whole octaves and the accidental: note 9 with Flat gives 12 + 4 - 1 = 15.
			return note / 7 * 12 + staffNotes[note % 7] + AccidentalToOffset(accidental);
		}

		public static string[] indexesToNoteNames(int[] indexes)
		{
			string[] ret = new string[indexes.Length];
			for (int i = 0; i < indexes.Length; i++)
				ret[i] = Semitone.ParseNote(indexes[i] % 12, AccidentalType.Sharp).Name;
			return ret;
		}

		public static string[] ToNoteNames(AccidentalPosition[] aps, AccidentalType preferred)
		{
			var treble = new string[aps.Length];
			for (int i = 0; i < aps.Length; i++)
			{
				var x = aps[i];
				// Each entry is spelled by its own accidental through GetNoteName, so a position
				// that maps to a black-key pitch can give null.
				treble[i] = GetNoteName(Semitone.FromAccidentalPosition(x));
			}
			return treble;
		}

		public static int[] ToNoteNumbers(AccidentalPosition[] aps, AccidentalType preferred)
		{
			var treble = new int[aps.Length];
			for (int i = 0; i < aps.Length; i++)
			{
				var x = aps[i];
				// Natural pitch plus the entry's own accidental: Position 10 with Sharp gives 12 +
				// 5 + 1 = 18.
				treble[i] = NoteToSemitone(x.Position, AccidentalType.Default) + AccidentalToOffset(x.Accidental);
			}
			return treble;
		}

		public static AccidentalPosition semitoneToNoteOnStaff(int semitone, int previousNote, AccidentalType priority = AccidentalType.Default)
		{
			// careful
			int mult;
			// Only values above 11 are split, so 12 gives multiplier 1 and pitch 0.
			if (semitone > 11)
			{
				mult = semitone / 12;
				semitone %= 12;
			}
			else mult = 0;

			// Naturals are returned at once, whatever the priority or previous note.
			int isNaturalSign = semitoneToNote(semitone);

			// Looking for natural sign
			if (isNaturalSign > -1)
				return new AccidentalPosition(mult * 7 + isNaturalSign, AccidentalType.Default);

			// Looking for sharp
			if (priority == AccidentalType.Default || priority == AccidentalType.Sharp)
			{
				isNaturalSign = transformIndexToNote(semitone, AccidentalType.Sharp);
				if (priority == AccidentalType.Default)
				{
					// Under Default, a sharp is used only when its natural is one or two staff
					// steps above previousNote, or when previousNote is -1. Example: pitch 1 after
					// 6 (B) gives 0 = (6 + 1) % 7, so C sharp.
					if (isNaturalSign == (previousNote + 1) % 7 ||
						isNaturalSign == (previousNote + 2) % 7 ||
						previousNote == -1)
						return new AccidentalPosition(mult * 7 + isNaturalSign, AccidentalType.Sharp);
				}
				else
					return new AccidentalPosition(mult * 7 + isNaturalSign, AccidentalType.Sharp);
			}

			// Looking for flat, default fallback if sharp fails.
			if (priority == AccidentalType.Default || priority == AccidentalType.Flat)
			{ // default type, or explicit flat type.
				isNaturalSign = transformIndexToNote(semitone, AccidentalType.Flat);
				if (priority == AccidentalType.Default)
				{
					// The flat needs its natural exactly one step above previousNote: pitch 1
					// after 4 (G) passes neither test and reaches the throw.
					if (isNaturalSign == (previousNote + 1) % 7)
						return new AccidentalPosition(mult * 7 + isNaturalSign, AccidentalType.Flat);
				}
				else
					return new AccidentalPosition(mult * 7 + isNaturalSign, AccidentalType.Flat);
			}

			throw new ArgumentException("Invalid index: " + semitone.ToString () +
				" multiplier:" + mult.ToString () + " prev:" + previousNote.ToString ());
		}

		public static string PrepareNotationExample(Notation notation)
		{
			Notation old = NoteService.notation;
			NoteService.Notation = notation;
			// The seven natural pitches are spelled under the requested notation, then the
			// previous notation is restored.
			string r = string.Join(", ", indexesToNoteNames(new int[] { 0, 2, 4, 5, 7, 9, 11 }));
			NoteService.Notation = old;
			return r;
		}

		public static Semitone[] ParseSemitones(string text)
		{
			var l = new System.Collections.Generic.List<Semitone>();
			int octave;
			// Splits on spaces and commas; tokens that ParseFromInput turns into null, such as
			// those between repeated separators, are dropped, and octave is ignored.
			foreach (var t in text.Trim().Split(new char[] { ' ', ',' }))
			{
				var semitone = Semitone.ParseFromInput(t, out octave);
				if (semitone != null)
					l.Add(semitone);
			}
			return l.ToArray();
		}

		public static Notation Notation
		{
			get
			{
				return notation;
			}
			set
			{
				// The field is set first. The plain table is then chosen, sharps and flats are
				// built or copied, and the 12-slot table is rebuilt from them.
				notation = value;
				switch (notation)
				{
					case Notation.English: notationPlainNotes = ENGLIH_NOTATION_NOTES; break;
					case Notation.German: notationPlainNotes = GERMAN_NOTATION_NOTES; break;
					case Notation.Japanese: notationPlainNotes = JAPANESE_NOTATION_NOTES; break;
					case Notation.French: notationPlainNotes = FRENCH_NOTATION_NOTES; break;
					case Notation.Russian: notationPlainNotes = RUSSIAN_NOTATION_NOTES; break;
					case Notation.Italian: notationPlainNotes = ITALIAN_NOTATION_NOTES; break;
					case Notation.Korean: notationPlainNotes = KOREAN_NOTATION_NOTES; break;
					case Notation.ChineseNumbers: notationPlainNotes = CHINESE_NUMBERS_NOTES; break;
					case Notation.Numbers: notationPlainNotes = NUMBERS_NOTATION_NOTES; break;
					default:
						throw new ArgumentException("Unsupported notation: " + notation.ToString());
				}
				switch (notation)
				{
					case Notation.Japanese:
						notationHasCustomSharpFlat = true;
						FillStandardNotation(notationPlainNotes, JAPANESE_NOTATION_SHARP, JAPANESE_NOTATION_FLAT, true);
						break;
					case Notation.German:
						notationHasCustomSharpFlat = true;
						notationFlats = GERMAN_NOTATION_FLATS;
						notationSharps = GERMAN_NOTATION_SHARPS;
						notationPlainNotes = GERMAN_NOTATION_NOTES;
						break;

					default:
						notationHasCustomSharpFlat = false;
						FillStandardNotation(notationPlainNotes, SHARP, FLAT, false);
						break;
				}

				// Naturals go at their staffNotes slots; each black key pairs the sharp of the
				// natural below with the flat of the natural above, so slot 6 is sharps[3] + "/" +
				// flats[4], "F#/Gb" in English and "Fis/Ges" in German.
				notationNotes = new string[12];
				for (int i = 0; i < 7; i++)
					notationNotes[staffNotes[i]] = notationPlainNotes[i];
				notationNotes[1] = notationSharps[0] + "/" + notationFlats[1];
				notationNotes[3] = notationSharps[1] + "/" + notationFlats[2];
				notationNotes[6] = notationSharps[3] + "/" + notationFlats[4];
				notationNotes[8] = notationSharps[4] + "/" + notationFlats[5];
				notationNotes[10] = notationSharps[5] + "/" + notationFlats[6];
			}
		}

		static void FillStandardNotation(string[] notes, string sharp, string flat, bool isPrefixed)
		{
			// New arrays are assigned on each call and shared by every later name lookup; prefixed
			// signs give Japanese names such as "嬰ハ".
			notationFlats = new string[7];
			notationSharps = new string[7];
			for (int i = 0; i < 7; i++)
			{
				if (isPrefixed)
				{
					notationFlats[i] = flat + notes[i];
					notationSharps[i] = sharp + notes[i];
				}
				else
				{
					notationFlats[i] = notes[i] + flat;
					notationSharps[i] = notes[i] + sharp;
				}
			}
		}

		public static Notation SetNotationByLanguage(string lang)
		{
			// Applies the language default globally and returns it.
			Notation = GetDefaultNotation(lang);
			return Notation;
		}

		public static ParallelNotation GetDefaultParallelNotation(string lang)
		{
			// Null is treated as empty, which matches no prefix and gives None.
			if (lang == null)
				lang = "";
			if (StartsWith(lang, "in"))
				return ParallelNotation.IndianHindustani;
			return ParallelNotation.None;
		}

		public static Notation GetDefaultNotation(string lang)
		{
			if (lang == null)
				lang = "";
			// Prefixes are tested in order and the first match wins; null, empty or unmatched
			// codes give English.
			if (StartsWith(lang, "ru"))
				return Notation.Russian;
			else if (StartsWith(lang, "de")
				|| StartsWith(lang, "no")
				|| StartsWith(lang, "da")
				|| StartsWith(lang, "fi")
				|| StartsWith(lang, "cz")
				|| StartsWith(lang, "pl")
				|| StartsWith(lang, "hu")
				|| StartsWith(lang, "ee"))
				return Notation.German;
			else if (StartsWith(lang, "fr"))
				return Notation.French;
			else if (StartsWith(lang, "be")) // Belgium French, not Belarus
				return Notation.French;
			else if (StartsWith(lang, "it")
				|| StartsWith(lang, "es")
				|| StartsWith(lang, "pt"))
				return Notation.Italian;
			else if (StartsWith(lang, "ko"))
				return Notation.Korean;
			else if (StartsWith(lang, "jp"))
				return Notation.Japanese;
			else if (StartsWith(lang, "ja"))
				return Notation.Japanese;
			return Notation.English;
		}

		static bool StartsWith(string lang, string target)
		{
			// Ordinal and case-insensitive, so "DE-at" matches "de".
			return lang.StartsWith(target, StringComparison.OrdinalIgnoreCase);
		}
	}
}
