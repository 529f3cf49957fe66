/*
 * Builds a fixed-size dialog in code. A read-only text box shows the program name and the version
 * of the assembly holding this class, followed by the ECU product, model, DEF and firmware
 * versions from the application model's device data. When no device data or version information is
 * present, a single notice line is shown instead. OK closes the dialog.
 */
using FENLAVIK.Models;
using FENLAVIK.UI.Model.Main;
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Help
{
    /// <summary>
    /// Shows the program version and, when a data model is loaded, the ECU's identity.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox(IApplicationModel applicationModel)
        {
            // Reuses the menu caption without its trailing dots, so a caption ending in "..."
            // loses all of them.
            Text = Strings.MainMenuAbout.TrimEnd('.');
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 210);

            var text = new StringBuilder();
            text.AppendLine("FENLAVIK");
            text.AppendLine("Version " + typeof(AboutBox).Assembly.GetName().Version);
            text.AppendLine();

            DeviceDataModel deviceDataModel = applicationModel.DeviceDataModel;
            // A null data model makes info null, which leads to the notice branch below.
            DeviceDataInformationModel info = deviceDataModel?.VersionInformation;
            if (info != null)
            {
                text.AppendLine("ECU product: " + info.ProductName);
                text.AppendLine("ECU model: " + info.ModelName);
                text.AppendLine("DEF version: " + info.Version);
                text.AppendLine("Firmware version: " + info.FWVersion);
                // The UUID line is added only when a UUID is present.
                if (!string.IsNullOrEmpty(deviceDataModel.ECU_UUID))
                {
                    text.AppendLine("ECU UUID: " + deviceDataModel.ECU_UUID);
                }
            }
            else
            {
                text.AppendLine("No ECU data model loaded.");
            }

            var infoTextBox = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                BorderStyle = BorderStyle.None,
                Text = text.ToString(),
                Location = new Point(12, 12),
                Size = new Size(336, 150),
                BackColor = BackColor,
                TabStop = false,
            };
            // Serves as both AcceptButton and CancelButton, so Enter and Escape both close the
            // dialog.
            var okButton = new Button { Text = "OK", Location = new Point(273, 174), DialogResult = DialogResult.OK };
            okButton.Click += (sender, e) => Close();
            AcceptButton = okButton;
            CancelButton = okButton;

            Controls.AddRange(new Control[] { infoTextBox, okButton });
        }
    }
}
