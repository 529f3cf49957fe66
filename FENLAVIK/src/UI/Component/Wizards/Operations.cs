/*
 * Table wizard operations: multiplicative trim, additive trim, row interpolation or column
 * interpolation.
 */
namespace FENLAVIK.UI.Component.Wizards
{
    public enum Operations
    {
        Table_ApplyTrim_Mult,
        Table_ApplyTrim_Add,
        Table_Interpolate_Rows,
        Table_Interpolate_Cols
    }

}
