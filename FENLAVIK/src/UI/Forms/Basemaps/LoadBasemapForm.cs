/*
 * Builds the base map dialog in code: a search tree filling the form, a check box docked above it
 * and a button row docked below it. The tree members pass straight to the embedded
 * TreeViewControl, so a tree controller can fill and filter the form as a tree view. User actions
 * become events for the controller to handle: a node double click and the Load button both raise
 * LoadBasemap, and toggling the check box raises CheckBoxChanged. The check box properties go
 * through InvokeIfRequired, so they can be used from another thread.
 */
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Component.TreeView;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.Basemaps;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.TreeView;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Basemaps
{
    /// <summary>
    /// Tree of the built-in base maps; the selected one is loaded. The check box limits the tree
    /// to base maps that fit the connected ECU.
    /// </summary>
    public class LoadBasemapForm : Form, ILoadBasemapView
    {
        private readonly TreeViewControl treeViewControl = new TreeViewControl { Dock = DockStyle.Fill };
        private readonly CheckBox compatibleCheckBox = new CheckBox { Text = "Show only base maps for the connected ECU", AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(6) };

        public event EventHandler LoadBasemap;
        public event EventHandler CheckBoxChanged;

        public IMessageBoxDialog DialogBuilder { get; }

        public LoadBasemapForm()
        {
            Text = "Load base map";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            Size = new Size(420, 520);

            DialogBuilder = new ControlMessageBoxDialog(this);

            compatibleCheckBox.CheckedChanged += (sender, e) => CheckBoxChanged?.Invoke(this, EventArgs.Empty);
            // The same event as the Load button, so the handler has to read the current selection
            // itself.
            treeViewControl.TreeView.NodeMouseDoubleClick += (sender, e) => LoadBasemap?.Invoke(this, EventArgs.Empty);

            // Right to left: Cancel is added first and sits rightmost, and Load sits to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            var cancelButton = new Button { Text = "Cancel", AutoSize = true };
            var loadButton = new Button { Text = Strings.Load, AutoSize = true };
            cancelButton.Click += (sender, e) => Close();
            loadButton.Click += (sender, e) => LoadBasemap?.Invoke(this, EventArgs.Empty);
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(loadButton);
            // Escape closes the form like Cancel does, without raising LoadBasemap.
            CancelButton = cancelButton;

            // The fill tree is added first, so the later top and bottom docked controls take their
            // edges and the tree fills what remains.
            Controls.Add(treeViewControl);
            Controls.Add(compatibleCheckBox);
            Controls.Add(buttons);
        }

        public bool CompatibleBasemapsCBState
        {
            get => this.InvokeIfRequired(() => compatibleCheckBox.Checked);
            set => this.InvokeIfRequired(() => compatibleCheckBox.Checked = value);
        }

        public bool CompatibleBasemapsCBEnabled
        {
            get => this.InvokeIfRequired(() => compatibleCheckBox.Enabled);
            set => this.InvokeIfRequired(() => compatibleCheckBox.Enabled = value);
        }

        /// <summary>
        /// The tree members below only forward to the tree control and keep no state of their own.
        /// </summary>
        public bool CheckBoxes
        {
            get => treeViewControl.CheckBoxes;
            set => treeViewControl.CheckBoxes = value;
        }

        public bool SearchTextVisible
        {
            get => treeViewControl.SearchTextVisible;
            set => treeViewControl.SearchTextVisible = value;
        }

        public string SearchText
        {
            get => treeViewControl.SearchText;
            set => treeViewControl.SearchText = value;
        }

        /// <summary>
        /// Subscriptions go directly onto the tree control's search event, so unsubscribing must
        /// also go through this remove.
        /// </summary>
        public event EventHandler<string> SearchTextChanged
        {
            add => treeViewControl.SearchTextChanged += value;
            remove => treeViewControl.SearchTextChanged -= value;
        }

        public void BeginUpdate() => treeViewControl.BeginUpdate();

        public void EndUpdate() => treeViewControl.EndUpdate();

        public void ClearNodes() => treeViewControl.ClearNodes();

        public ITreeNode<T> AddNode<T>(T data, string text) where T : class => treeViewControl.AddNode(data, text);

        public ITreeNode<T> AddNode<T>(T data, string text, int image, int selectedImage) where T : class => treeViewControl.AddNode(data, text, image, selectedImage);

        public void Filter(Func<TreeNode, bool> filter) => treeViewControl.Filter(filter);

        public void Filter() => treeViewControl.Filter();
    }
}
