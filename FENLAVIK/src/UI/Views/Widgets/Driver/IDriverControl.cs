/*
 * Driver widget view. The presenter sets the driver name, lock state and driver model. It creates
 * combo box, text input and data-link parameter controls and adds them to the view as a list of
 * WinForms controls. The view raises an import-from-calibration request and can be asked for a
 * calibration file through GetCalibrationFile.
 */
using System;
using System.Windows.Forms;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Component.Widgets.Driver;
using FENLAVIK.UI.Component.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Widgets.Driver
{
    public interface IDriverControl : IBasicControl
    {
        event EventHandler ImportFromCalibrationClick;

        IExtendedMessageBoxDialog MessageBoxDialog { get; }

        string GetCalibrationFile();

        void SetLocked( bool locked);

        void SetDriverName( string name );

        void ClearParams();

        void SetDriverModel( IApplicationModel applicationModel, DriverModel dataModel );

        void AddParams( System.Collections.Generic.List<Control> controls );

        ComboBoxDriverParamControl CreateComboBoxParam();

        InputDriverParamControl CreateInputParam();

        DataLinkControl CreateDataLinkParam();
    }
}
