/*
 * Categories of items that a calibration import can list, including warning entries.
 */
namespace FENLAVIK.UI.Model.Wizards.CalibrationImport
{
    public enum CalibrationImportCandidateKind
    {
        DriverParameter,
        DriverInput,
        DriverOutput,
        Table,
        Warning
    }
}
