/*
 * Holds the clipboard format name that the table input copy and paste actions share.
 */
namespace FENLAVIK.UI.Actions
{
    public class Actions
    {
        public Actions() { }

        public static string CopyTableInput = "CopyTableInput";
    }
}
