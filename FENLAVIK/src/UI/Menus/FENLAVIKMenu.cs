/*
 * Base for one top-level entry of the main menu: it keeps the application model and parent form,
 * builds the root MenuItem from the given caption, and gives subclasses a message-box dialog tied
 * to the parent form that callers can replace.
 */
using FENLAVIK.UI.Forms;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.MessageBoxes;
using System.Windows.Forms;

namespace FENLAVIK.UI.Menus
{
    public class FENLAVIKMenu
    {
        public MenuItem MenuItem { get; protected set; }
        public IApplicationModel ApplicationModel { get; protected set; }
        public Form ParentForm { get; protected set; }
        public IMessageBoxDialog MessageBoxDialog { get; set; }


        public FENLAVIKMenu(IApplicationModel applicationModel, Form parentForm, string name)
        {
            this.ApplicationModel = applicationModel;
            this.ParentForm = parentForm;
            this.MessageBoxDialog = new ControlMessageBoxDialog(this.ParentForm);

            MenuItem = new MenuItem(name);
        }
    }
}
