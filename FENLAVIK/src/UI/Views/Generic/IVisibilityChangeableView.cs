/*
 * Lets a presenter show or hide a view with one call.
 */
namespace FENLAVIK.UI.Views.Generic
{
    public interface IVisibilityChangeableView
    {
        void SetVisible(bool visible);
    }
}
