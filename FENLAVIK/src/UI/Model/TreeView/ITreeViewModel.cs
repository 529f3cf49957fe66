/*
 * Base tree view model: settable search text plus property value change notification.
 */
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.TreeView
{
    public interface ITreeViewModel : INotifyPropertyValueChanged
    {
        string SearchText { get; set; }
    }
}
