/*
 * Pairs a note position with an accidental. It offers sharp and flat factories, a short text form,
 * and semitone conversion through NoteService. Equals needs the exact position and accidental,
 * while Compared matches positions modulo 7 with the same accidental.
 */
namespace Zendelix.Services
{
    public class AccidentalPosition
    {
        public int Position { get; set; }

        public AccidentalType Accidental { get; set; }

        /// <summary>
        /// With no accidental given, the note gets AccidentalType.Default, and ToString writes
        /// nothing after the colon for it.
        /// </summary>
        public AccidentalPosition(int position) : this(position, AccidentalType.Default)
        {
        }

        public AccidentalPosition(int position, AccidentalType accidental)
        {
            Position = position;
            Accidental = accidental;
        }

        public static AccidentalPosition SharpAt(int position) =>
            new AccidentalPosition(position, AccidentalType.Sharp);

        public static AccidentalPosition FlatAt(int position) =>
            new AccidentalPosition(position, AccidentalType.Flat);

        public AccidentalPosition Copy() => new AccidentalPosition(Position, Accidental);

        /// <summary>
        /// For example, position 3 with Sharp gives "3:#", and position 3 with Default gives "3:".
        /// </summary>
        public override string ToString() => Position + ":" + AccidentalToString();

        public int ToSemitone() => NoteService.NoteToSemitone(Position, Accidental);

        private string AccidentalToString()
        {
            switch (Accidental)
            {
                case AccidentalType.Flat:
                    return "b";
                case AccidentalType.DoubleFlat:
                    return "bb";
                case AccidentalType.Sharp:
                    return "#";
                case AccidentalType.DoubleSharp:
                    return "##";
                default:
                    return "";
            }
        }

        public override bool Equals(object obj)
        {
            // Because the runtime types must match exactly, a subclass instance never equals a
            // base instance, even with equal fields.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var accidentalPosition = (AccidentalPosition) obj;

            return Position == accidentalPosition.Position && Accidental == accidentalPosition.Accidental;
        }

        public override int GetHashCode()
        {
            var accidentalInt = (int?) Accidental ?? -1;

            // Equal objects share both fields, so they always get the same hash, as Equals
            // requires.
            return Position ^ accidentalInt;
        }

        public bool Compared(AccidentalPosition accidentalPosition)
        {
            if (accidentalPosition == null)
            {
                return false;
            }

            // Positions 2 and 9 match because both leave remainder 2, but -5 and 2 do not, since
            // the C# remainder keeps the sign.
            return Position % 7 == accidentalPosition.Position % 7 && Accidental == accidentalPosition.Accidental;
        }
    }
}
