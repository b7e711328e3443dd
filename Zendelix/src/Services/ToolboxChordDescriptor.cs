/*
 * Chord descriptor bound to a concrete root plus a relative name and position. It copies the
 * source's id, actions, names, long names and ChordService, so name lookups behave as on the
 * source.
 */
using Zendelix.Sequencer;

namespace Zendelix.Services
{
	public class ToolboxChordDescriptor : ChordDescriptor
	{
		public string RelativeName { get; set; }

		public int RelativePosition { get; set; }

		public Semitone Root { get; set; }

		/// <summary>
		/// With no parent, the base constructor keeps descriptor.Actions itself, so both
		/// descriptors share that array.
		/// </summary>
		public ToolboxChordDescriptor (ChordDescriptor descriptor, string name, Semitone root, int relativePosition) : base (descriptor.Id, descriptor.Actions, descriptor.Names)
		{
			RelativeName = name;
			LongNames = descriptor.LongNames;
			Root = root;
			RelativePosition = relativePosition;
			ChordService = descriptor.ChordService;
		}

		public override string ToString ()
		{
			return Root + " " + RelativeName + " " + LongName;
		}
	}
}
