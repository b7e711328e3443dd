namespace Zendelix.Helpers
{
    using Enums;
    using Sequencer;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This class provides clipboards, which are used when
    /// pasting events, across the app.
    /// </summary>
    public class ClipboardProvider
    {
        private static ClipboardProvider _instance;

        public static ClipboardProvider Instance
        {
            get
            {
                // Created on first access. The constructor is protected, so this property is how
                // outside code gets the instance.
                if (_instance == null)
                {
                    _instance = new ClipboardProvider();
                }

                return _instance;
            }
        }

        private Dictionary<EditorUIMode, List<Event>> _clipboards = new Dictionary<EditorUIMode, List<Event>>();

        protected ClipboardProvider()
        {
            // Only these three modes have a clipboard. Any other mode makes every method below
            // throw ArgumentException.
            this._clipboards.Add(EditorUIMode.Solo, null);
            this._clipboards.Add(EditorUIMode.Drumset, null);
            this._clipboards.Add(EditorUIMode.Style, null);

        }

        /// <summary>
        /// Gets clipboard from the repository.
        /// </summary>
        /// <param name="type">The EditorUIMode.</param>
        /// <returns>List of events.</returns>
        public List<Event> GetClipboard(EditorUIMode type)
        {
            List<Event> clipboard;
            if (this._clipboards.TryGetValue(type, out clipboard))
            {
                // Can be null for a known mode that was never set or has been cleared.
                return clipboard;
            }
            else
            {
                throw new ArgumentException(string.Format("There is no clipboard of the given type: {0}.", type.ToString()));
            }
        }

        /// <summary>
        /// Sets the clipboard.
        /// </summary>
        /// <param name="type">The EditorUIMode.</param>
        /// <param name="events">List of events.</param>
        public void SetClipboard(EditorUIMode type, List<Event> events)
        {
            if (this._clipboards.ContainsKey(type))
            {
                // Stores the given list itself, so later changes to that list show in the
                // clipboard.
                this._clipboards[type] = events;
            }
            else
            {
                throw new ArgumentException(string.Format("There is no clipboard of the given type: {0}.", type.ToString()));
            }
        }

        /// <summary>
        /// Clears the desired clipboard.
        /// </summary>
        /// <param name="type">The EditorUIMode.</param>
        public void ClearClipboard(EditorUIMode type)
        {
            if (this._clipboards.ContainsKey(type))
            {
                // Cleared means null, not an empty list.
                this._clipboards[type] = null;
            }
            else
            {
                throw new ArgumentException(string.Format("There is no clipboard of the given type: {0}.", type.ToString()));
            }
        }

        /// <summary>
        /// Checks whether clipboard has items.
        /// </summary>
        /// <param name="type">The EditorUIMode.</param>
        /// <returns>True if clipboard is not null or empty, false oherwise.</returns>
        public bool ClipboardHasItems(EditorUIMode type)
        {
            if (this._clipboards.ContainsKey(type))
            {
                var clipboard = this._clipboards[type];
                // Null and empty both count as having no items.
                if (clipboard != null && clipboard.Count > 0)
                {
                    return true;
                }

                return false;
            }
            else
            {
                throw new ArgumentException(string.Format("There is no clipboard of the given type: {0}.", type.ToString()));
            }
        }


    }
}
