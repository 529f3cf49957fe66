namespace FENLAVIK.UI.Component.Settings.KeyboardShortcuts
{
  partial class KeyboardShortcutsPage
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel mainPanel;
    private System.Windows.Forms.Label titleLabel;
    private System.Windows.Forms.Label searchLabel;
    private Generic.TextBox.PlaceholderTextBox searchTextBox;
    private System.Windows.Forms.SplitContainer splitContainer;
    private CustomDataGridView shortcutsDataGridView;
    private System.Windows.Forms.DataGridView groupsDataGridView;
    private System.Windows.Forms.DataGridViewImageColumn imageColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn groupColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn actionColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn shortcutColumn;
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
      this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
      this.titleLabel = new System.Windows.Forms.Label();
      this.searchLabel = new System.Windows.Forms.Label();
      this.searchTextBox = new Generic.TextBox.PlaceholderTextBox();
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.groupsDataGridView = new System.Windows.Forms.DataGridView();
      this.imageColumn = new System.Windows.Forms.DataGridViewImageColumn();
      this.groupColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.shortcutsDataGridView = new CustomDataGridView();
      this.actionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.shortcutColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.mainPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.groupsDataGridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.shortcutsDataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // mainPanel
      // 
      this.mainPanel.ColumnCount = 1;
      this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.mainPanel.Controls.Add(this.titleLabel, 0, 0);
      this.mainPanel.Controls.Add(this.searchLabel, 0, 1);
      this.mainPanel.Controls.Add(this.searchTextBox, 0, 2);
      this.mainPanel.Controls.Add(this.splitContainer, 0, 3);
      this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mainPanel.Location = new System.Drawing.Point(0, 0);
      this.mainPanel.Name = "mainPanel";
      this.mainPanel.RowCount = 4;
      this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.mainPanel.Size = new System.Drawing.Size(600, 400);
      this.mainPanel.TabIndex = 4;
      // 
      // titleLabel
      // 
      this.titleLabel.AutoSize = true;
      this.titleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.titleLabel.Location = new System.Drawing.Point(3, 3);
      this.titleLabel.Margin = new System.Windows.Forms.Padding(3);
      this.titleLabel.Name = "titleLabel";
      this.titleLabel.Size = new System.Drawing.Size(594, 20);
      this.titleLabel.TabIndex = 0;
      this.titleLabel.Text = "Keyboard Shortcuts";
      this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // searchLabel
      // 
      this.searchLabel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.searchLabel.Location = new System.Drawing.Point(3, 29);
      this.searchLabel.Margin = new System.Windows.Forms.Padding(3);
      this.searchLabel.Name = "searchLabel";
      this.searchLabel.Size = new System.Drawing.Size(594, 20);
      this.searchLabel.TabIndex = 3;
      this.searchLabel.Text = "Show commands containing:";
      this.searchLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // searchTextBox
      // 
      this.searchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.searchTextBox.ForeColor = System.Drawing.Color.Gray;
      this.searchTextBox.Location = new System.Drawing.Point(3, 55);
      this.searchTextBox.Name = "searchTextBox";
      this.searchTextBox.PlaceholderText = "Type here to search...";
      this.searchTextBox.PlaceholderTextColor = System.Drawing.Color.Gray;
      this.searchTextBox.Size = new System.Drawing.Size(594, 20);
      this.searchTextBox.TabIndex = 4;
      this.searchTextBox.Text = "Type here to search...";
      this.searchTextBox.TextChanged += new System.EventHandler(this.OnSearchTextBoxTextChanged);
      // 
      // splitContainer
      // 
      this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainer.Location = new System.Drawing.Point(3, 81);
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.Controls.Add(this.groupsDataGridView);
      this.splitContainer.Panel1MinSize = 1;
      // 
      // splitContainer.Panel2
      // 
      this.splitContainer.Panel2.Controls.Add(this.shortcutsDataGridView);
      this.splitContainer.Panel2MinSize = 1;
      this.splitContainer.Size = new System.Drawing.Size(594, 316);
      this.splitContainer.SplitterDistance = 200;
      this.splitContainer.TabIndex = 5;
      // 
      // groupsDataGridView
      // 
      this.groupsDataGridView.AllowUserToAddRows = false;
      this.groupsDataGridView.AllowUserToDeleteRows = false;
      this.groupsDataGridView.AllowUserToResizeColumns = false;
      this.groupsDataGridView.AllowUserToResizeRows = false;
      this.groupsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
      this.groupsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.groupsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.imageColumn,
            this.groupColumn});
      this.groupsDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupsDataGridView.Location = new System.Drawing.Point(0, 0);
      this.groupsDataGridView.MultiSelect = false;
      this.groupsDataGridView.Name = "groupsDataGridView";
      this.groupsDataGridView.ReadOnly = true;
      this.groupsDataGridView.RowHeadersVisible = false;
      this.groupsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.groupsDataGridView.Size = new System.Drawing.Size(200, 316);
      this.groupsDataGridView.TabIndex = 0;
      // 
      // imageColumn
      // 
      this.imageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
      this.imageColumn.Frozen = true;
      this.imageColumn.HeaderText = "";
      this.imageColumn.Name = "imageColumn";
      this.imageColumn.ReadOnly = true;
      this.imageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      this.imageColumn.Width = 21;
      // 
      // groupColumn
      // 
      this.groupColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.groupColumn.HeaderText = "Category";
      this.groupColumn.Name = "groupColumn";
      this.groupColumn.ReadOnly = true;
      // 
      // shortcutsDataGridView
      // 
      this.shortcutsDataGridView.AllowUserToAddRows = false;
      this.shortcutsDataGridView.AllowUserToDeleteRows = false;
      this.shortcutsDataGridView.AllowUserToResizeRows = false;
      this.shortcutsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.shortcutsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.actionColumn,
            this.shortcutColumn});
      this.shortcutsDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.shortcutsDataGridView.Location = new System.Drawing.Point(0, 0);
      this.shortcutsDataGridView.MultiSelect = false;
      this.shortcutsDataGridView.Name = "shortcutsDataGridView";
      this.shortcutsDataGridView.RowHeadersVisible = false;
      this.shortcutsDataGridView.Size = new System.Drawing.Size(390, 316);
      this.shortcutsDataGridView.TabIndex = 0;
      // 
      // actionColumn
      // 
      this.actionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.actionColumn.HeaderText = "Action";
      this.actionColumn.Name = "actionColumn";
      // 
      // shortcutColumn
      // 
      this.shortcutColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.shortcutColumn.HeaderText = "Shortcut";
      this.shortcutColumn.Name = "shortcutColumn";
      // 
      // KeyboardShortcutsPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.mainPanel);
      this.Name = "KeyboardShortcutsPage";
      this.Size = new System.Drawing.Size(600, 400);
      this.mainPanel.ResumeLayout(false);
      this.mainPanel.PerformLayout();
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.groupsDataGridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.shortcutsDataGridView)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
