/*
 * Three kinds of navigation favorite: data link, driver and table.
 */
namespace FENLAVIK.UI.Model.TreeView {
    public enum NavigationFavoriteKind {
        DataLink,
        Driver,
        Table
    }
}
