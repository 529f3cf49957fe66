/*
 * Preset entry that supplies its own WinForms list view item.
 */
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Presets
{
    public interface IPresetItem
    {
        ListViewItem ListViewItem { get; }
    }
}
