/*
 * Assembles the application's top-level menu bar from six drop-down menus, each built from the
 * same application model and parent form. The shorter constructors chain to the four-argument one,
 * which creates the menus and adds their items to the bar.
 */
using System.Windows.Forms;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Main.StatusStrip;

namespace FENLAVIK.UI.Menus
{
    public class FENLAVIKMainMenu : MainMenu
    {
        private Form ParentForm { get; set; }
        private FileMenu FileMenu { get; set; }
        private EditMenu EditMenu { get; set; }
        private ViewMenu ViewMenu { get; set; }
        private LoggingMenu LoggingMenu { get; set; }
        private ECUMenu ECUMenu { get; set; }
        private HelpMenu HelpMenu { get; set; }

        /// <summary>
        /// Passes null for the warning sink, and through the next constructor null for the status
        /// feedback callback as well.
        /// </summary>
        public FENLAVIKMainMenu(IApplicationModel applicationModel, Form parentForm)
        : this(applicationModel, parentForm, null)
        {
        }

        /// <summary>
        /// Passes null for the status feedback callback.
        /// </summary>
        public FENLAVIKMainMenu(IApplicationModel applicationModel, Form parentForm, IWarningNotificationSink warningNotificationSink)
        : this(applicationModel, parentForm, warningNotificationSink, null)
        {
        }

        public FENLAVIKMainMenu(
            IApplicationModel applicationModel,
            Form parentForm,
            IWarningNotificationSink warningNotificationSink,
            System.Action<string, WarningNotificationSeverity> testStatusFeedback)
        {
            // Kept so the menu can refer to its owning form after construction.
            ParentForm = parentForm;
            this.FileMenu = new FileMenu(applicationModel, parentForm);
            this.EditMenu = new EditMenu(applicationModel, parentForm);
            this.ECUMenu = new ECUMenu(applicationModel, parentForm);
            this.ViewMenu = new ViewMenu(applicationModel, parentForm);
            this.LoggingMenu = new LoggingMenu(applicationModel, parentForm);
            this.HelpMenu = new HelpMenu(applicationModel, parentForm);

            // The order of these Add calls sets the left-to-right order on the bar: File, Edit,
            // ECU, View, Logging, then Help.
            this.MenuItems.Add(this.FileMenu.MenuItem);
            this.MenuItems.Add(this.EditMenu.MenuItem);
            this.MenuItems.Add(this.ECUMenu.MenuItem);
            this.MenuItems.Add(this.ViewMenu.MenuItem);
            this.MenuItems.Add(this.LoggingMenu.MenuItem);

            this.MenuItems.Add(this.HelpMenu.MenuItem);
        }
    }
}
