/*
 * Table control contract exposing the splitter position with its moved event, requests to save as
 * or import a preset, and a method that opens a presets view.
 */
using FENLAVIK.UI.Views.Presets;
using System;

namespace FENLAVIK.UI.Views.Widgets.Table {
    public interface ITable1DControl : IBasicControl {
        // Distance between graphic and data table
        int SplitterDistance { get; set; }
        event EventHandler<System.Windows.Forms.SplitterEventArgs> SplitterMoved;

        event EventHandler SaveAsPreset;
        event EventHandler ImportFromLibrary;
        IPresetsView ShowPresetsView();
    }
}
