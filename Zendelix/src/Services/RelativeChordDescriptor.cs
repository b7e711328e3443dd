/*
 * Plain data holder for a name, position, optional accidental, chord type and optional scale id.
 * It can be built from a ToolboxChordDescriptor or copied field by field.
 */
using System;
using Zendelix.Sequencer;

namespace Zendelix.Services
{
	public class RelativeChordDescriptor
	{
		public string Name { get; set; }

		public int Position { get; set; }
		public AccidentalType? Accidental { get; set; }

		public ChordsTypes Type { get; set; }

		public int? ScaleId { get; set; }
        public RelativeChordDescriptor() : base()
        {
        }

        /// <summary>
        /// Only Name and Position come from the descriptor, while Accidental, Type and ScaleId keep
        /// their defaults.
        /// </summary>
        public RelativeChordDescriptor(ToolboxChordDescriptor tcd) : base()
        {
            Name = tcd.RelativeName;
            Position = tcd.RelativePosition;
        }

        public RelativeChordDescriptor Copy()
        {
            return new RelativeChordDescriptor()
            {
                Name = this.Name,
                Position = this.Position,
                Accidental = this.Accidental,
                Type = this.Type,

                ScaleId = this.ScaleId
            };

        }

	}
}
