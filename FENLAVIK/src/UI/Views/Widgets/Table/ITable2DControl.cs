/*
 * 2D table control contract with Follow and View3D toggles, each paired with a change event, plus
 * preset save and import requests and a presets view opener.
 */
using System;
using FENLAVIK.UI.Views.Presets;

namespace FENLAVIK.UI.Views.Widgets.Table {
    public interface ITable2DControl : IBasicControl {
        bool Follow { get; set; }
        event EventHandler FollowChanged;

        bool View3D { get; set; }
        event EventHandler View3DChanged;

        event EventHandler SaveAsPreset;
        event EventHandler ImportFromLibrary;
        IPresetsView ShowPresetsView();
    }
}
