/*
 * Opens the main window with a unit connected, types "FUEL" into the data tree's search box, and
 * checks which item nodes remain under the categories. It then double-clicks the second match and
 * checks that the current tab gains a 2D table widget for table 4352. At the end the window is
 * closed, answering "No" to its closing prompt.
 */
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.UI.Component.TreeView;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using Xunit;

namespace FENLAVIK.Tests
{
    public class DataTreeTests
    {
        [Fact]
        public void SearchFiltersTheUnitsTreeAndADoubleClickAddsTheItemsWidgetToTheTab()
        {
            var form = MainWindow.Open();
            using (var link = new EcuLink(model: MainWindow.Model(form)))
            {
                var tree = Ui.Get(() => Ui.Find<DataModelTreeViewControl>(form));
                // The search waits for the first tab, because the double-click adds its widget to
                // the current tab.
                Ui.Until(() => link.Model.CurrentTab != null, "the layout's first tab");
                Ui.Do(() => Ui.Find<TextBox>(tree).Text = "FUEL");
                // Only second-level nodes, the items under each category, are collected; "Coolant
                // fuel trim" is expected twice among them.
                TreeNode[] shown = Ui.Get(() => tree.TreeView.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).ToArray());
                Assert.Equal(new[] { "Coolant fuel trim", "Fuel map", "Fuel trim map", "Coolant fuel trim" }, Ui.Get(() => shown.Select(n => n.Text).ToArray()));

                var widgets = link.Model.CurrentTab.Widgets;
                Ui.Do(() => Ui.Call(tree.TreeView, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(shown[1], MouseButtons.Left, 2, 0, 0)));
                Assert.Equal(4352, Assert.IsType<Table2DWidget>(widgets.Last()).Table.Id);
            }
            MainWindow.Close(form, "No");
        }
    }
}
