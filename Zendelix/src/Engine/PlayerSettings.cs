/*
 * Shared playback state: tempo, song time, loop flag, solo and muted tracks, and metronome.
 * Setters raise TempoChanged, TimeChanged or MixerChanged only when the value actually changes,
 * and Mute and Solo both report through MixerChanged so listeners can rebuild the mix from either.
 */
using System;
using System.Collections.Generic;
using Zendelix.Sequencer;

namespace Zendelix.Engine
{
	/// <summary>
	/// workspace.Player holds the current player state
	/// </summary>
	public class PlayerSettings
	{
		int? _tempo;
		Track _solo;

		/// <summary>
		/// Internal fields let engine code move the time or metronome position without raising
		/// TimeChanged.
		/// </summary>
		internal double _time;
		internal double _metronomeTick;

		public event EventHandler<EventArgs> TimeChanged;
		public event EventHandler<EventArgs> MixerChanged;
		public event EventHandler<EventArgs> TempoChanged;

		public int? Tempo
		{
			get { return _tempo; }
			set
			{
				int? temp = _tempo;
				if (temp != value)
				{
					_tempo = value;
					if (TempoChanged != null)
					{
						TempoChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		public bool? IsLoop { get; set; }

		/// <summary>
		/// for changing tempo and time over a track for a while
		/// </summary>
		internal bool? Temp { get; set; }

		public List<Track> Muted { get; private set; }

		public PlayerSettings()
		{
			Muted = new List<Track>();
		}

		public Track Solo
		{
			get { return _solo; }
			set
			{
				if (_solo != value)
				{
					_solo = value;

					if (MixerChanged != null)
					{
						MixerChanged(this, EventArgs.Empty);
					}
				}
			}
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
				// Changes of 1 ms or less are ignored, so frequent position updates with no real
				// movement raise no event.
				if (Math.Abs(_time - value) > 0.001)
				{
					_time = value;
					if (TimeChanged != null)
					{
						TimeChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// True adds the track, false removes it; asking for the state the track is already in
		/// returns early without raising MixerChanged.
		/// </summary>
		public void Mute(Track track, bool toggle)
		{
			bool isMuted = Muted.Contains(track);

			if (toggle)
			{
				if (isMuted)
				{
					return;
				}
				Muted.Add(track);
			}
			else
			{
				if (!isMuted)
				{
					return;
				}
				Muted.Remove(track);
			}

			if (MixerChanged != null)
			{
				MixerChanged(this, EventArgs.Empty);
			}
		}

		public bool Metronome { get; set; }

		/// <summary>
		/// The copy carries tempo, loop, temp flag, time and metronome, and starts with an empty
		/// Muted list, no Solo and no event handlers.
		/// </summary>
		public PlayerSettings Copy()
		{
			return new PlayerSettings()
			{
				Tempo = Tempo,
				IsLoop = IsLoop,
				Temp = Temp,
				Time = Time,
				Metronome = Metronome
			};
		}
	}
}
