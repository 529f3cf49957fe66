/*
 * Contract behind a playback strip. It exposes live status with a change event, and controls for
 * play, pause and going live. It also seeks by an index counted from the tail, saves to a folder,
 * and loads from a file.
 */
using FENLAVIK.UI.Model.Main;
using System;
using System.Runtime.Remoting.Contexts;

namespace FENLAVIK.UI.Model.Main.PlaybackStrip {
    public interface IPlaybackStripModel {
        IApplicationModel ApplicationModel { get; }
        bool LiveStatus { get; }
        event EventHandler<bool> LiveStatusChanged;
        void SeekFromTail(int index);
        /// <summary>
        /// Checked for the same index that SeekFromTail takes.
        /// </summary>
        bool CanSeekFromTail(int index);
        void Pause();
        void Play();
        void Live();
        void Save(string folder);
        bool Load(string file);
    }
}
