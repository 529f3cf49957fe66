/*
 * Constructs the control, building its designer-defined labels, progress bars and console box.
 */
using System.Windows.Forms;
using FENLAVIK.UI.Wizards;

namespace FENLAVIK.UI.Wizards.Calibrations.DBW {
    public partial class DBWDisplayControl : UserControl
    {
        public DBWDisplayControl() {
            InitializeComponent();
        }
    }
}
