/*
 * Holds the per-row data for the mixer list. StylesMixerAdapterWrapper caches one row's widgets
 * together with the item position the row currently shows, and StylesMixerItem pairs a Track with
 * display state, passing name and volume through to the Track.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using Zendelix.Sequencer;
using Zendelix.Views;

namespace Zendelix.Adapters
{	
	class StylesMixerAdapterWrapper : Java.Lang.Object 
	{		
		public int Position { get; set; }
		public TextView TrackName { get; set; }
		public TextView TrackInstruments { get; set; }
		public SeekBar Volume { get; set; }
		public CircleButton Solo { get; set; }
		public CircleButton Mute { get; set; }
		public ImageButton StyleDetails { get; set; }

		/// <summary>
		/// Each Tag is cleared before disposal so the widgets drop their reference to this wrapper;
		/// all six views must have been set.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				TrackName.Dispose(); TrackName = null;
				TrackInstruments.Dispose(); TrackInstruments = null;
				Volume.Tag = null; Volume.Dispose(); Volume = null;
				Solo.Tag = null; Solo.Dispose(); Solo = null;
				Mute.Tag = null; Mute.Dispose(); Mute = null;
				StyleDetails.Tag = null; StyleDetails.Dispose(); StyleDetails = null;
			}

			base.Dispose(disposing);
		}
	}

	
	public class StylesMixerItem {
		public Track Track { get; set; }
		public string TrackName { get { return Track.Name; } set { Track.Name = value; } }
		public string InstrumentName { get; set; }
		/// <summary>
		/// Maps the float Track.Volume onto 0–127: 0.5 reads as 64 (63.5 rounded), and writing 100
		/// stores about 0.787.
		/// </summary>
		public int Volume { get { return (int) System.Math.Round (Track.Volume * 127); } set { Track.Volume = value / 127.0f; } }
		/// <summary>
		/// These flags only affect how the row is drawn; the adapter keeps them in step with
		/// PlayerSettings.
		/// </summary>
		public bool IsSolo { get; set; }
		public bool IsMuted { get; set; }
		public bool IsDrums { get; set; }

		public StylesMixerItem(Track track, string instrumentName, bool isSolo, bool isMuted, bool isDrums) {
			Track = track;
			InstrumentName = instrumentName;
			IsSolo = isSolo;
			IsMuted = isMuted;
			IsDrums = isDrums;
		}
	}
}
