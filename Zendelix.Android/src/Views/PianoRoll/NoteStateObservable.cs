/*
 * Implements INoteObserver itself and forwards each NoteOn and NoteOff to its subscribers in the
 * order they subscribed.
 */
using System.Collections.Generic;

namespace Zendelix.Views.PianoRoll
{
    /// <summary>
    /// Passes the notes that the piano keys start and stop to every subscribed observer.
    /// </summary>
    public class NoteStateObservable : INoteObserver
    {
        readonly List<INoteObserver> _observers = new List<INoteObserver>();

        public void Subscribe(INoteObserver observer)
        {
            // Subscribing the same observer twice has no effect, so it never hears a note twice.
            if (!_observers.Contains(observer))
                _observers.Add(observer);
        }

        public void Unsubscribe(INoteObserver observer)
        {
            _observers.Remove(observer);
        }

        public void NoteOn(int note, int velocity)
        {
            // Iterating a copy lets observers subscribe or unsubscribe during a call; such changes
            // apply from the next note.
            foreach (var observer in _observers.ToArray())
                observer.NoteOn(note, velocity);
        }

        public void NoteOff(int note)
        {
            foreach (var observer in _observers.ToArray())
                observer.NoteOff(note);
        }
    }
}
