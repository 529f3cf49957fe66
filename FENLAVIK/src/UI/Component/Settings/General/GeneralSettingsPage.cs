/*
 * Settings page holding one fixed label. It exposes a Save event that OnSave raises through
 * InvokeSafe, with this page as sender.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.UI.Views.Settings;

namespace FENLAVIK.UI.Component.Settings.General
{
    public class GeneralSettingsPage : UserControl, IGeneralSettingsPage
    {
        private IContainer components;
        private Label label1;

        public event EventHandler Save;

        public GeneralSettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Protected, so only this class or a subclass can raise Save; the args are passed through
        /// unchanged.
        /// </summary>
        protected void OnSave(EventArgs args)
        {
            this.InvokeSafe(Save, this, args);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(39, 41);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(58, 13);
            label1.TabIndex = 0;
            label1.Text = "GENERAL";
            // 
            // GeneralSettingsPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label1);
            Name = "GeneralSettingsPage";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
