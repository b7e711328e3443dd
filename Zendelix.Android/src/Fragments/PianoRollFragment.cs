using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Zendelix.Sequencer;
using Zendelix.Views.PianoRoll;

namespace Zendelix.Fragments
{
	/// <summary>
	/// Piano keyboard shown over the solo editor. A pressed key sounds the note on the track's
	/// channel until it is released; the plus and minus buttons zoom by showing fewer or more
	/// white keys.
	/// </summary>
	public class PianoRollFragment : BaseFragment, INoteObserver
	{
		const int MinKeysOnScreen = 7;
		const int MaxKeysOnScreen = 52;

		PianoView _pianoView;
		int _keysOnScreen = 14;

		/// <summary>
		/// The track and section being edited; they follow the section shown in the editor.
		/// </summary>
		public Track Track { get; set; }
		public Section Section { get; set; }

		/// <summary>
		/// Drum tracks sound on the General MIDI percussion channel 9, all others on channel 0.
		/// </summary>
		int Channel
		{
			get { return Track != null && Track.Type == TrackType.Drumset ? 9 : 0; }
		}

		public PianoRollFragment()
		{
		}

		public PianoRollFragment(Track track, Section section)
		{
			Track = track;
			Section = section;
			RetainInstance = true;
		}

		public PianoRollFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (_pianoView == null)
			{
				_pianoView = new PianoView(Activity)
				{
					LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
					KeysOnScreen = _keysOnScreen,
					ScrollEnabled = true
				};
				_pianoView.NoteStateObserver.Subscribe(this);
				// Starts around the middle C.
				_pianoView.SetPianoFramePosition(0.4f);
			}
			else if (_pianoView.Parent != null)
			{
				(_pianoView.Parent as ViewGroup).RemoveView(_pianoView);
			}

			return _pianoView;
		}

		public void OnPlusTapped()
		{
			_keysOnScreen = Math.Max(MinKeysOnScreen, _keysOnScreen - 1);
			if (_pianoView != null)
				_pianoView.KeysOnScreen = _keysOnScreen;
		}

		public void OnMinusTapped()
		{
			_keysOnScreen = Math.Min(MaxKeysOnScreen, _keysOnScreen + 1);
			if (_pianoView != null)
				_pianoView.KeysOnScreen = _keysOnScreen;
		}

		public void NoteOn(int note, int velocity)
		{
			Player.NoteOn(Channel, note, velocity);
		}

		public void NoteOff(int note)
		{
			Player.NoteOff(Channel, note);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _pianoView != null)
			{
				_pianoView.NoteStateObserver.Unsubscribe(this);
				_pianoView.Dispose();
				_pianoView = null;
			}

			base.Dispose(disposing);
		}
	}
}
