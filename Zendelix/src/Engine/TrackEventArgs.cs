/*
 * Carries the track an event concerns; it does not derive from EventArgs.
 */
using Zendelix.Sequencer;

namespace Zendelix.Engine
{
	public class TrackEventArgs
	{
		public Track Track { get; private set; }

		public TrackEventArgs(Track track)
		{
			Track = track;
		}
	}
}
