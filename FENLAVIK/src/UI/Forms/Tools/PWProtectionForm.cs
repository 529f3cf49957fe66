using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.UI.Controllers.Tools;
using FENLAVIK.UI.Model.Main;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Tools
{
    /// <summary>
    /// Shows the ECU's password lock and locks or unlocks it.
    /// </summary>
    public class PWProtectionForm : Form
    {
        private readonly PWProtectionController controller;
        private readonly Label stateLabel = new Label { AutoSize = true, Location = new Point(12, 12) };
        private readonly TextBox passwordTextBox = new TextBox { Location = new Point(110, 40), Width = 200, PasswordChar = '*', MaxLength = PWLockSetStateRequest.PW_MAX_LEN };
        private readonly TextBox contactTextBox = new TextBox { Location = new Point(110, 70), Width = 200, MaxLength = PWLockSetStateRequest.CONTACT_MAX_LEN };
        private readonly CheckBox temporaryCheckBox = new CheckBox { Text = "Temporary", Location = new Point(110, 100), AutoSize = true };

        public PWProtectionForm(IApplicationModel applicationModel)
        {
            controller = applicationModel.PWProtectionController;
            Text = Strings.MainMenuPWProtection;
            ClientSize = new Size(330, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;

            var lockButton = new Button { Text = "Lock", Location = new Point(110, 130) };
            var unlockButton = new Button { Text = "Unlock", Location = new Point(210, 130) };
            lockButton.Click += (sender, e) => Apply(true);
            unlockButton.Click += (sender, e) => Apply(false);

            Controls.AddRange(new Control[] {
                stateLabel,
                new Label { Text = "Password", Location = new Point(12, 43), AutoSize = true }, passwordTextBox,
                new Label { Text = "Tuner contact", Location = new Point(12, 73), AutoSize = true }, contactTextBox,
                temporaryCheckBox, lockButton, unlockButton });
            ShowState();
        }

        private void ShowState()
        {
            var state = controller.State;
            stateLabel.Text = state == null ? "Lock state unknown" : (state.IsLocked ? "Locked" : "Unlocked") + (string.IsNullOrEmpty(state.TunerContact) ? "" : " - " + state.TunerContact.TrimEnd('\0'));
        }

        private void Apply(bool lockState)
        {
            var response = controller.SetState(lockState, temporaryCheckBox.Checked, passwordTextBox.Text, contactTextBox.Text);
            if (response.IsSuccessful)
            {
                Close();
            }
            else
            {
                MessageBox.Show(this, response.Message, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
