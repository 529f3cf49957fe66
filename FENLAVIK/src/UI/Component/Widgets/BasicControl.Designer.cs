using System.Drawing;
using System.Windows.Forms;

using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.Util.Log;
using FENLAVIK.ExtensionMethods.UI;

namespace FENLAVIK.UI.Component.Widgets
{
    partial class BasicControl
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        #region basic Methods
        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            bottomEdge = new Label();
            topEdge = new Label();
            rightEdge = new Label();
            leftEdge = new Label();
            mainContainer = new Panel();
            widgetMenu = new WidgetMenu();
            mainContainer.SuspendLayout();
            SuspendLayout();
            // 
            // bottomEdge
            // 
            bottomEdge.BackColor = Color.Gray;
            bottomEdge.Dock = DockStyle.Bottom;
            bottomEdge.FlatStyle = FlatStyle.Flat;
            bottomEdge.Location = new Point(4, 146);
            bottomEdge.Margin = new Padding(0);
            bottomEdge.Name = "bottomEdge";
            bottomEdge.Size = new Size(142, 4);
            bottomEdge.TabIndex = 12;
            // 
            // topEdge
            // 
            topEdge.BackColor = Color.Gray;
            topEdge.Dock = DockStyle.Top;
            topEdge.FlatStyle = FlatStyle.Flat;
            topEdge.Location = new Point(4, 0);
            topEdge.Margin = new Padding(0);
            topEdge.Name = "topEdge";
            topEdge.Size = new Size(142, 4);
            topEdge.TabIndex = 11;
            // 
            // rightEdge
            // 
            rightEdge.BackColor = Color.Gray;
            rightEdge.Dock = DockStyle.Right;
            rightEdge.FlatStyle = FlatStyle.Flat;
            rightEdge.Location = new Point(146, 0);
            rightEdge.Margin = new Padding(0);
            rightEdge.Name = "rightEdge";
            rightEdge.Size = new Size(4, 150);
            rightEdge.TabIndex = 10;
            // 
            // leftEdge
            // 
            leftEdge.BackColor = Color.Gray;
            leftEdge.Dock = DockStyle.Left;
            leftEdge.FlatStyle = FlatStyle.Flat;
            leftEdge.Location = new Point(0, 0);
            leftEdge.Margin = new Padding(0);
            leftEdge.Name = "leftEdge";
            leftEdge.Size = new Size(4, 150);
            leftEdge.TabIndex = 9;
            // 
            // mainContainer
            // 
            mainContainer.Controls.Add(widgetMenu);
            mainContainer.Dock = DockStyle.Fill;
            mainContainer.Location = new Point(4, 4);
            mainContainer.MinimumSize = new Size(30, 30);
            mainContainer.Name = "mainContainer";
            mainContainer.Size = new Size(142, 142);
            mainContainer.TabIndex = 13;
            // 
            // widgetMenu
            // 
            widgetMenu.AutoSize = true;
            widgetMenu.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            widgetMenu.Location = new Point(36, 0);
            widgetMenu.Name = "widgetMenu";
            widgetMenu.Size = new Size(106, 22);
            widgetMenu.TabIndex = 0;
            // 
            // BasicControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mainContainer);
            Controls.Add(bottomEdge);
            Controls.Add(topEdge);
            Controls.Add(rightEdge);
            Controls.Add(leftEdge);
            MinimumSize = new Size(50, 50);
            Name = "BasicControl";
            mainContainer.ResumeLayout(false);
            mainContainer.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        protected Panel mainContainer;
        protected Label topEdge;
        protected Label bottomEdge;
        protected Label rightEdge;
        protected Label leftEdge;
        protected WidgetMenu widgetMenu;
    }
}
