/*
 * Records live note presses into a section: StartRecording stores the player position for a note,
 * and EndRecording turns it into an Event placed in its bar. A note must be started before it is
 * ended and cannot be started twice while open; either misuse throws ArgumentException.
 */
using Zendelix.Sequencer;
using Zendelix.Services;

using System;
using System.Collections.Generic;

namespace Zendelix
{
  public class NoteRecorder
  {
    /// <summary>
    /// Maps each note number to its start position in 128ths while the note is held.
    /// </summary>
    private Dictionary<int, int> _notes = new Dictionary<int, int>();
    public Track Track { get { return _track; } set { _track = value; } }
    public Section Section { get { return _section; } set { _section = value; } }
    private Track _track;
    private Section _section;
    private Player _player;

    public NoteRecorder(Track track, Section section)
    {
      _track = track;
      _section = section;
      _player = Container.Instance.Resolve<Player>();
    }

    public void StartRecording(int note)
    {
      int start = (int)(_player.Position * (_track.Denumerator.To128th()));
      if (_notes.ContainsKey(note) == false)
      {
        _notes.Add(note, start);
      }
      else
      {
        throw new ArgumentException(string.Format("Trying to start recording note, that is already recording: {0}.", note));
      }
    }

    public void EndRecording(int note)
    {
      if (_notes.ContainsKey(note) == true)
      {
        int end = (int)(_player.Position * (_track.Denumerator.To128th()));
        int start = _notes[note];
        // Bar length in 128ths. Example for 4/4 read as Numerator 4 times Denumerator 4 in 128ths,
        // 4 * 32 = 128.
        int barDen = _track.Numerator * (_track.Denumerator.To128th());
        int bar = start / barDen;
        int duration = end - start;
        // A negative duration means playback wrapped to the start, so the note lasts to the
        // section end. Example: 4 bars of 128 give 512; start 480 gives duration 32, bar 3 and
        // Start 96.
        if (duration < 0)
        {
          duration = barDen * _section.Bars - start;
        }

        Event evt = new Event()
        {
          Bar = bar,
          Note = note,
          Start = start % barDen,
          Velocity = 100,
          Duration = duration,
          Behavior = BehaviorType.Normal

        };
        _notes.Remove(note);
        _section.AddEvent(evt);
      }
      else
      {
        throw new ArgumentException(string.Format("Trying to stop recording note, which recording was not started: {0}.", note));
      }
    }
  }

}
