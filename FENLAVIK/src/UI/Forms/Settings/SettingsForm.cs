using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Component.Settings.Feedbacks;
using FENLAVIK.UI.Component.Settings.General;
using FENLAVIK.UI.Component.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Settings;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Settings
{
    /// <summary>
    /// Settings dialog: the warning, general and keyboard shortcut pages on tabs. Save asks the
    /// controller to store them; the controller closes the form once they are stored.
    /// </summary>
    public class SettingsForm : Form, ISettingsView
    {
        private readonly FeedbacksSettingsPage feedbacksSettingsPage = new FeedbacksSettingsPage { Dock = DockStyle.Fill };
        private readonly GeneralSettingsPage generalSettingsPage = new GeneralSettingsPage { Dock = DockStyle.Fill };
        private readonly KeyboardShortcutsPage keyboardShortcutsPage = new KeyboardShortcutsPage { Dock = DockStyle.Fill };

        public event EventHandler Save;

        public IFeedbacksSettingsPage FeedbacksSettingsPage => feedbacksSettingsPage;

        public IGeneralSettingsPage GeneralSettingsPage => generalSettingsPage;

        public IKeyboardShortcutsPage KeyboardShortcutsPage => keyboardShortcutsPage;

        public SettingsForm()
        {
            Text = Strings.MainMenuSettings.TrimEnd('.');
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            Size = new Size(860, 600);
            MinimumSize = new Size(640, 440);
            BackColor = Theme.Surface;
            ForeColor = Theme.TextPrimary;

            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(NewPage("Warnings", feedbacksSettingsPage));
            tabs.TabPages.Add(NewPage("General", generalSettingsPage));
            tabs.TabPages.Add(NewPage("Keyboard shortcuts", keyboardShortcutsPage));

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            var cancelButton = new Button { Text = "Cancel", AutoSize = true };
            var saveButton = new Button { Text = Strings.Save, AutoSize = true };
            ThemeApplicator.ApplyButton(cancelButton);
            ThemeApplicator.ApplyButton(saveButton);
            cancelButton.Click += (sender, e) => Close();
            saveButton.Click += (sender, e) => Save?.Invoke(this, EventArgs.Empty);
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(saveButton);
            CancelButton = cancelButton;

            Controls.Add(tabs);
            Controls.Add(buttons);
        }

        public void CloseForm() => this.InvokeIfRequired(Close);

        private static TabPage NewPage(string text, Control page)
        {
            var tabPage = new TabPage(text) { BackColor = Theme.Surface };
            tabPage.Controls.Add(page);
            return tabPage;
        }
    }
}
