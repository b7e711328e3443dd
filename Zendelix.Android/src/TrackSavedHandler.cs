/*
 * Declares the callback signature for a saved track, with whether it is new and its local id.
 */
using Zendelix.Sequencer;
namespace Zendelix
{
    public delegate void TrackSavedHandler(bool isNew, Track savedTrack, int localId);
}
