/*
 * A small handle on one tag shown by a TagsView, identified by its position. It holds the parent
 * through a weak reference, so a wrapper that is kept around does not keep the view alive. Its
 * Text and TextSize setters push the new value into the parent's tag view through InvalidateTag.
 */
using System;

namespace Zendelix.Views
{
    public class TagWrapper : IDisposable
    {
        private string _text;
        private float _textSize;
        private TagsView Parent 
        {
            get {
                if (wParent == null)
                    return null;
                return wParent.Target as TagsView;
            }
            set {
                wParent = new WeakReference(value);
            }
        }

        /// <summary>
        /// The position captured when the wrapper was made; it does not follow the tags if the
        /// parent rebuilds them.
        /// </summary>
        public int Index { get; private set; }
        public string Text 
        { 
            get { return _text;} 
            // Written to the tag as is. Unlike InflateTag it adds no "#", so writing back the text
            // read from the indexer keeps the single "#" already there.
            set { _text = value; Parent.InvalidateTag(Index, _text); }
        }
        public float TextSize 
        { 
            get { return _textSize;}
            // Passes null text, so only the size, in pixels, changes.
            set { _textSize = value; Parent.InvalidateTag(Index, null, _textSize); }
        }

        private WeakReference wParent;

        public TagWrapper(TagsView parent, string text, float textSize, int idx)
        {
            Parent = parent;
            _text = text;
            _textSize = textSize;
            Index = idx;
        }

        public void Dispose ()
        {
            if (wParent != null)
            {
                wParent.Target = null;
                wParent = null;
            }
        }
    }
}
