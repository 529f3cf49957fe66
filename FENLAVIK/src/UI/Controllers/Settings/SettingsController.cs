/*
 * Connects a settings form to the feedback and keyboard-shortcut page controllers and saves both
 * when the form raises Save. Feedback settings are saved first, and if that reports failure the
 * shortcut settings are not saved and the form stays open. The form closes only when both saves
 * complete without an exception. Any exception is logged and the form stays open.
 */
using FENLAVIK.UI.Controllers.Settings.Feedbacks;
using FENLAVIK.UI.Controllers.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings;
using FENLAVIK.UI.Views.Settings;
using FENLAVIK.Util.Log;

namespace FENLAVIK.UI.Controllers.Settings
{
    public class SettingsController
    {
        private static ILogger Logger = LogRepository.Instance["Core"];
        public ISettingsView View { get; private set; }
        public ISettingsModel Model { get; private set; }
        public IApplicationModel ApplicationModel { get; private set; }

        private FeedbacksController FeedbacksController { get; set; }
        private KeyboardShortcutsController KeyboardShortcutsController { get; set; }
        public SettingsController(ISettingsView view, ISettingsModel model, IApplicationModel applicationModel)
        {
            this.View = view;
            this.Model = model;
            this.ApplicationModel = applicationModel;
            
            View.Save += OnViewSave;

            FeedbacksController = new FeedbacksController(View.FeedbacksSettingsPage, this.Model.FeedbacksSettingsModel, ApplicationModel);
            KeyboardShortcutsController = new KeyboardShortcutsController(View.KeyboardShortcutsPage, this.Model.KeyboardShortcutsModel);
        }

        private void OnViewSave(object sender, System.EventArgs e)
        {
            bool success = false;

            try
            {
                bool success2 = FeedbacksController.Save();

                // Returning here still runs the finally block, but success is still false, so the
                // form is not closed.
                if (!success2) return;

                // This call's result is not checked. Only an exception from it keeps the form
                // open.
                KeyboardShortcutsController.Save();

                success = true;
            }
            catch (System.Exception ex)
            {
                Logger.LogError("{0}:{1}:Error saving settings. {2}", nameof(SettingsController), nameof(OnViewSave), ex.ToString());
            }
            finally
            {
                if (success)
                {
                    View.CloseForm();
                }
            }

        }
    }
}
