/*
 * Event argument types for media playback: one carries a playback state from the MediaState enum,
 * and the other carries an error's source, exception and message.
 */
using System;

namespace Bueffeln.Controls
{
    public class MediaProgressEventArgs : EventArgs
    {
        public MediaState State { get; set; }
    }

    public enum MediaState
    {
        Unknown,
        Stopped,
        Starting,
        Playing,
        Seeking,
        Paused,
        Loaded,
        Finished,
        Error
    }

    public class MediaErrorEventArgs : EventArgs
    {
        public string OriginalSource { get; set; }
        public Exception ErrorObject { get; set; }
        public string ErrorMessage { get; set; }
    }
}
