/*
 * Progress data for player initialization: Current out of Total, with an error code and a message,
 * raised through Player.OnInitProgress.
 */
using System;

namespace Zendelix.Services
{
    public class PlayerInitProgressEventArgs : EventArgs
    {
        public long Total { get; set; }
        public long Current { get; set; }

        public enum ErrorCodeType
        {
            Default = 0,
            /// <summary>
            /// NetworkError is explicitly 10, so code that stores or compares the numeric value
            /// must keep it.
            /// </summary>
            NetworkError = 10
        }

        public ErrorCodeType ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
