/*
 * Declares the callback signature for a saved song, and interfaces for reading and setting editor
 * zoom, with primary defaulting to true.
 */
using Zendelix.UI;

namespace Zendelix
{
    public delegate void SongSavedHandler(bool isNew, bool isRemix, Zendelix.Dto.SongDto savedSong, int localId);

    public interface IZoomable 
    {
        float GetEditorZoom (bool primary = true);
        void SetEditorZoom(float zoom, bool primary = true);
    }

    
    public interface IZoomableContainer 
    {
        IZoomable GetZoomableContainer ();
    }
}
