/*
 * Lets the user edit a calibration's notes in a multiline box on an always-on-top tool window,
 * then hands the edited text back to the notes object that was passed in. The constructor loads
 * the text, and the closing handler wired in InitializeComponent writes it back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.Models.Calibrations;

namespace FENLAVIK.UI.Wizards
{
    public class EditNotes : Form
    {
        /// <summary>
        /// Kept so the closing handler can write the edited text back.
        /// </summary>
        private CalibrationNotes Notes;
        private IContainer components;
        private TextBox notesTextBox;

        public EditNotes(CalibrationNotes notes)
        {
            // Must run before the box is filled, because notesTextBox is created here.
            InitializeComponent();
            BackColor = Theme.ApplicationBackColour;
            ForeColor = Theme.ForeTextColor;
            Notes = notes;
            // The box rejoins rows with CRLF, so notes split on CRLF or LF here are written back with CRLF
            // line ends.
            notesTextBox.Lines = notes.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            BringToFront();
        }

        /// <summary>
        /// Every close, however triggered, writes the box text back to the notes.
        /// </summary>
        private void EditNotes_FormClosing(object sender, FormClosingEventArgs e)
        {
            Notes.Text = notesTextBox.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            notesTextBox = new TextBox();
            SuspendLayout();
            // 
            // notesTextBox
            // 
            notesTextBox.AcceptsReturn = true;
            notesTextBox.Dock = DockStyle.Fill;
            notesTextBox.Location = new Point(0, 0);
            notesTextBox.Multiline = true;
            notesTextBox.Name = "notesTextBox";
            notesTextBox.Size = new Size(284, 262);
            notesTextBox.TabIndex = 0;
            // 
            // EditNotes
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 262);
            Controls.Add(notesTextBox);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "EditNotes";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Calibration Notes";
            TopMost = true;
            FormClosing += new FormClosingEventHandler(EditNotes_FormClosing);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
