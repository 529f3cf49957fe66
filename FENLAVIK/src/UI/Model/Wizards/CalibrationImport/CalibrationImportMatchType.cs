/*
 * The ways an imported calibration item can relate to its target item, from an exact match to
 * missing.
 */
namespace FENLAVIK.UI.Model.Wizards.CalibrationImport
{
    public enum CalibrationImportMatchType
    {
        Exact,
        NameMatch,
        Reordered,
        Missing,
        Incompatible,
        ManualMap,
        Converted,
        Derived,
        Moved,
        Remapped,
        Resized
    }
}
