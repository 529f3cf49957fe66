/*
 * Exposes the tree view's search text as a bindable property set through SetProperty.
 */
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.TreeView
{
    public class TreeViewModel : BindableBase, ITreeViewModel
    {
        private string searchText;
        public string SearchText
        {
            get {return searchText; }
            set { SetProperty(ref searchText, value); }
        }

    }
}
