/*
 * Choice for each import item; Ignore equals zero, which is the enum's default value.
 */
namespace FENLAVIK.UI.Model.Wizards.CalibrationImport
{
    public enum CalibrationImportAction
    {
        Ignore = 0,
        Import = 1,
        ManualMap = 2
    }
}
