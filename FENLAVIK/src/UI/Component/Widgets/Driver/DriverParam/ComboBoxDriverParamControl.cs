using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Component.Generic.ComboBox;
using FENLAVIK.UI.Model.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Providers.Drivers;
using FENLAVIK.UI.Views.Generic.ComboBox;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;

namespace FENLAVIK.UI.Component.Widgets.Driver.DriverParam
{
    /// <summary>
    /// View component used by drivers to set the required combo-box parameter.
    /// </summary>
    public class ComboBoxDriverParamControl : DriverParamControl, IComboBoxDriverParamControl
    {
        private SearchableComboBox comboBox;

        /// <see cref="IComboBoxDriverParamControl.SearchableComboBox"/>
        public ISearchableComboBoxView SearchableComboBox
        {
            get
            {
                return comboBox;
            }
        }

        #region CONSTRUCTORS

        /// <summary>
        /// Create a new combo-box driver parameter control.
        /// </summary>
        public ComboBoxDriverParamControl()
        {
            InitializeComponent();
            // The searchable combo box is created in code, not by the designer, and fills the
            // content panel.
            comboBox = new SearchableComboBox();
            contentPanel.Controls.Add(comboBox);
            comboBox.Dock = DockStyle.Fill;
            // DropDownList prevents free text, so only listed options can be chosen.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // The input theme is applied after docking and style are set, so it sees the final
            // configuration.
            ThemeApplicator.ApplyInput(comboBox);
        }

        #endregion

        #region COMPONENT DESIGNER GENERATED CODE
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ComboBoxDriverParamControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ComboBoxDriverParamControl";
            this.ResumeLayout(false);
        }
        #endregion

        #endregion

    }
}
