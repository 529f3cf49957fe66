using FENLAVIK.UI.Views.Help.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Help.Resources
{
    /// <summary>
    /// Window of the resource download wizard.
    /// </summary>
    public class ResourcesForm : Form
    {
        private readonly ResourcesControl resourcesControl = new ResourcesControl { Dock = DockStyle.Fill };

        public IResourcesView ResourcesView => resourcesControl;

        public ResourcesForm()
        {
            Text = "Update resources";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(400, 400);
            Controls.Add(resourcesControl);
        }
    }
}
