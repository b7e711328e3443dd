using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Sequencer;
    using Zendelix.Services;
  
    public class PlayerHelper
    {      
        /// <summary>
        /// Resolved once in the constructor, so every call on this helper uses the same player.
        /// </summary>
        private Services.Player _player;
        private System.Timers.Timer _playTimer;
        private EditorUIMode _uiMode;
        
        protected int Channel
        {
            get
            {
                // Channel 9 is the General MIDI percussion channel, so drum notes sound as drum
                // kit sounds. Every other mode plays on channel 0.
                return this._uiMode == EditorUIMode.Drumset ? 9 : 0;
            }
        }

        public PlayerHelper() : this(EditorUIMode.Solo)
        { 
           
          
        }

        public PlayerHelper(EditorUIMode uiMode)
        {
            this._player = Container.Instance.Resolve<Player>();
            this._uiMode = uiMode;
        }

        /// <summary>
        /// Play single note
        /// </summary>
        /// <param name="note">Absolute semitone and octave</param>
        /// <param name="isBass">Whether to play the note as bass or not</param>
        public void PlaySemitoneOctave(SemitoneOctave note, bool isBass)
        {
            // MIDI note = 12 + semitone + 12 × octave. For example, semitone 0 in octave 4 gives
            // 12 + 0 + 48 = 60.
            var start = 12;
            this.PlayNote(start + note.Semitone.Value + (12 * note.Octave));
        }

        /// <summary>
        /// Play two notes
        /// </summary>
        /// <param name="note1">The first note</param>
        /// <param name="note2">The second note</param>
        /// <param name="isBass">Whether to play the note as bass or not</param>
        public async Task PlayInterval(SemitoneOctave note1, SemitoneOctave note2, bool isBass)
        {
            var start = 12;
            this.PlayNote(start + note1.Semitone.Value + (12 * note1.Octave));
            // The 675 ms gap is longer than the 300 ms note length, so the two notes sound one
            // after the other rather than together.
            await Task.Delay(675);
            this.PlayNote(start + note2.Semitone.Value + (12 * note2.Octave));
        }
        
        private int _prevNote = -1;
        
        /// <summary>
        /// Play single note
        /// </summary>
        /// <param name="note">Absolute note as it is used in midi</param>
        public void PlayNote(int? note)
        {           
            // A null note throws InvalidOperationException at note.Value.
            this._player.StartPlayer(false);
            this._player.NoteOnOff(this.Channel, note.Value, 100, 0, 300);
        }

        private void StopPlayTimer(int note)
        {
            if (this._playTimer != null)
            {
                this._playTimer.Dispose();
                this._playTimer = null;
                this._player.NoteOff(this.Channel, note);
            }
        }

        /// <summary>
        /// Play a piano chord
        /// </summary>
        /// <param name="pianoChord">The chord to play</param>
        /// <param name="octaveOffset">The desired default octave</param>
        public void PlayPianoChord(EventChord pianoChord, int octaveOffset = 4)
        {
            // Runs on a thread-pool task that is not awaited, so the caller returns at once and
            // any exception stays inside the task.
            Task.Factory.StartNew(() =>
            {
                this._player.PlayChord(pianoChord, 0, 120, duration: 500, octaveOffset: octaveOffset);
            });           
        }

        /// <summary>
        /// Play a guitar chord
        /// </summary>
        /// <param name="guitarChord">The chord to play</param>
        /// <param name="tuning">The guitar tuning</param>
        /// <param name="octaveOffset">The desired default octave</param>
        public void PlayGuitarChord(GuitarChordsService.GuitarChordDescriptor guitarChord, int[] tuning, int octaveOffset = 4)
        {
            Task.Factory.StartNew(() =>
            {
                // The new descriptor carries only the computed Notes and none of the other fields
                // of guitarChord.
                var chord = new GuitarChordsService.GuitarChordDescriptor();
                var actualNotes = new List<int>();
                for (int i = 0; i < guitarChord.Notes.Length; i++)
                {
                    // A negative fret marks a string that is not played, and it is left out of the
                    // chord. tuning is indexed by string, so it must be at least as long as Notes.
                    if (guitarChord.Notes[i] >= 0)
                    {
                        // Fret plus open-string pitch. For example, fret 3 on a string tuned to 40
                        // gives 43.
                        actualNotes.Add(guitarChord.Notes[i] + tuning[i]);
                    }
                }

                chord.Notes = actualNotes.ToArray();
                this._player.PlayChord(chord, 0, 120, duration: 1500, octaveOffset: octaveOffset);
            });           
        }       
    }
}
