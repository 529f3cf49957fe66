using FENLAVIK.UI.Model.Widgets.MultiDro;
using System;
using System.Drawing;

namespace FENLAVIK.UI.Views.Widgets.MultiDro {
    /// <summary>
    /// Unlike the other widgets, this extends IBasicComponent. It is one readout inside a multi
    /// DRO.
    /// </summary>
    public interface IDigitalReadoutControl : IBasicComponent {
        /// <summary>
        /// Invoked by the control when min warning should be changed
        /// </summary>
        event EventHandler ChangeMinWarning;

        /// <summary>
        /// Invoked by the control when max warning should be changed
        /// </summary>
        event EventHandler ChangeMaxWarning;

        event EventHandler ChangeDecimalPlaces;

        /// <summary>
        /// Defines background color of the control
        /// </summary>
        /// <param name="val">Value to be defined</param>
        void SetBackColor(Color val);

        /// <summary>
        /// Defines fore color of the control
        /// </summary>
        /// <param name="val">Value to be defined</param>
        void SetForeColor(Color val);

        /// <summary>
        /// Both the current and returned values are nullable, so an unset limit can be shown and
        /// passed back.
        /// </summary>
        bool GetUserInput(string text, float? current, out float? value);

        /// <summary>
        /// Takes text that is already formatted. The warning flag selects the out-of-range look for
        /// the sample.
        /// </summary>
        void SetValue(string value, bool warning);

        /// <summary>
        /// Defines the text to be shown above the value
        /// </summary>
        /// <param name="name">Data Link name</param>
        void SetName(string name);

        void SetRollingTraceVisible(bool visible);

        /// <summary>
        /// The history is passed as a read-only list, so the control cannot change it through this
        /// parameter.
        /// </summary>
        void SetRollingTraceHistory(System.Collections.Generic.IReadOnlyList<DigitalReadoutHistorySample> samples);

        void SetVisible(bool visibility);
    }
}
