/*
 * Per-track playback time that raises TimeChanged with the track, not this object, as sender, and
 * only for changes above 1 ms.
 */
using System;
using Zendelix.Sequencer;

namespace Zendelix.Engine
{
	public class TrackPlayerSettings
	{
		Track _track;
		internal double _time;
		public TrackPlayerSettings(Track track)
		{
			_track = track;
		}

		/// <summary>
		/// Song time in seconds
		/// </summary>
		public double Time
		{
			get
			{
				return _time;
			}
			set
			{
				if (Math.Abs(_time - value) > 0.001)
				{
					_time = value;
					if (TimeChanged != null)
					{
						TimeChanged(_track, EventArgs.Empty);
					}
				}
			}
		}

		public event EventHandler<EventArgs> TimeChanged;

		/// <summary>
		/// Binds the copy to another track and keeps only the time; the new instance has no
		/// handlers.
		/// </summary>
		public TrackPlayerSettings Copy(Track newTrack)
		{
			return new TrackPlayerSettings(newTrack)
			{
				Time = this.Time
			};
		}
	}
}
