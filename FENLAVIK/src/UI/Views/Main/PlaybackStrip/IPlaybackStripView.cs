/*
 * Playback strip view. It raises events for track bar changes, scrolling and mouse presses, for
 * the play, pause and live buttons, for single and double left or right steps, and for save and
 * load. It exposes the load, play/pause and step menu items. The presenter uses it to set track
 * bar bounds and value, switch the play, pause and live states, and ask for a folder or file.
 */
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Main.PlaybackStrip
{
    interface IPlaybackStripView
    {
        event EventHandler Disposed;
        /// <summary>
        /// Carries the new track bar value as an int.
        /// </summary>
        event EventHandler<int> TrackBarValueChanged;
        event EventHandler TrackBarScroll;
        event MouseEventHandler TrackBarMouseDown;
        event MouseEventHandler TrackBarMouseUp;
        event EventHandler PlayClick;
        event EventHandler PauseClick;
        event EventHandler LiveClick;
        event EventHandler LeftClick;
        event EventHandler DoubleLeftClick;
        event EventHandler RightClick;
        event EventHandler DoubleRightClick;
        event EventHandler SaveClick;
        event EventHandler LoadClick;

        ToolStripMenuItem LoadFile { get; }

        ToolStripMenuItem PlayPause { get; }

        ToolStripMenuItem Forward01s { get; }

        ToolStripMenuItem Forward1s { get; }

        ToolStripMenuItem Backward01s { get; }

        ToolStripMenuItem Backward1s { get; }

        void Pause();

        void Play();
        
        void Live( bool live );

        void SetTrackBarValue( int value );

        void SetTrackBarMaximum(int value);

        void SetTrackBarMinimum(int value);

        int GetTrackBarValue();
        
        string ChooseFolder();

        string ChooseFile();

        void SetSaveButtonText( string text );
    }
}
