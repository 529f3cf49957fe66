/*
 * Playback position slider that lets callers set the value and maximum and observe value changes.
 */
using System;

namespace FENLAVIK.UI.Views.Main.PlaybackStrip
{
    interface IPlaybackSlider
    {
        event EventHandler<EventArgs> ValueChanged;

        void SetValue( int value );

        void SetMaximum( int maximum );
    }
}
