/*
 * Connection info panel made of a combo box and a label.
 */
using System;

namespace FENLAVIK.UI.Views.Main.StatusStrip
{
    public interface IConnectionInfoView
    {
        event EventHandler Load;

        IComboBoxControlView ComboBox { get; }

        ILabelControlView Label { get; }
    }
}
