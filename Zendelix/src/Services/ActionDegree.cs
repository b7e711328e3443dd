/*
 * Pairs a chord degree with a toggle action (flat, double flat, sharp, set or unset). It converts
 * the pair to an accidental, a note name over a given root, a semitone offset for chord formulas,
 * or a short label. ToAccidentalType is the shared step that both ToNote and ToFormula use.
 */
using System;
using Zendelix.Sequencer;

namespace Zendelix.Services
{
	public struct ActionDegree
	{
		public ToggleAction Action { get; private set; }

		public int Degree { get; private set; }

		public static ActionDegree Flat (int degree)
		{
			return new ActionDegree () {
				Action = ToggleAction.Flat,
				Degree = degree
			};
		}

		public static ActionDegree DoubleFlat (int degree)
		{
			return new ActionDegree {
				Action = ToggleAction.DoubleFlat,
				Degree = degree
			};
		}

		public static ActionDegree Sharp (int degree)
		{
			return new ActionDegree () {
				Action = ToggleAction.Sharp,
				Degree = degree
			};
		}

		public static ActionDegree Set (int degree)
		{
			return new ActionDegree () {
				Action = ToggleAction.Set,
				Degree = degree
			};
		}

		public static ActionDegree No (int degree)
		{
			return new ActionDegree () {
				Action = ToggleAction.Unset,
				Degree = degree
			};
		}

		/// <summary>
		/// Set and Unset both give null, so NoteService receives no accidental for them.
		/// </summary>
		public AccidentalType? ToAccidentalType()
		{
			switch (Action)
			{
				case ToggleAction.Flat:
					return AccidentalType.Flat;
				case ToggleAction.DoubleFlat:
					return AccidentalType.DoubleFlat;
				case ToggleAction.Sharp:
					return AccidentalType.Sharp;
				default:
					return null;
			}
		}

		public string ToNote(Semitone root) {
			var acc = ToAccidentalType();
			// Degree - 1 is the index handed to NoteService, and both the root's own accidental
			// and this action's accidental go to GetNoteName for spelling.
			var rootNoteName = NoteService.GetNoteName(root.Value + NoteService.noteToSemitone(Degree - 1), root.Accidental, acc);
			return rootNoteName;
		}

		public int ToFormula ()
		{
			var val = NoteService.NoteToSemitone (Degree - 1, ToAccidentalType ());
			return val;
		}

		/// <summary>
		/// Example: degree 7 with Flat gives "7b", with Unset "7-", with Set just "7"; any other
		/// action value throws.
		/// </summary>
		public override string ToString ()
		{
			var str = Degree.ToString ();
			switch (Action) {
			case ToggleAction.Flat:
				str += "b";
				break;
			case ToggleAction.DoubleFlat:
				str += "bb";
					break;
			case ToggleAction.Sharp:
				str += "#";
				break;
			case ToggleAction.Unset:
				str += "-";
				break;
			case ToggleAction.Set:
				break;
			default:
				throw new ArgumentException ("Invalid value: " + Action);
			}
			return str;
		}
	}
}
