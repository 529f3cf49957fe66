/*
 * Shows a row or column of digital readouts in a telemetry tile and turns user actions on them
 * into events that carry readout positions or chosen data links. CreateDigitalReadoutControls
 * rebuilds the table for a given count and gives each readout its context menu. Each readout's
 * VisibleChanged then keeps VisibleDataLinks and the table's percent styles in step, and hides the
 * tile when nothing is shown. Adding opens a drop-down picker over the list last passed to
 * SetAvailableDataLinks. Remove, reorder and alignment choices are only raised as events, and the
 * grid changes only when CreateDigitalReadoutControls runs again.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.UI.Views.Widgets.MultiDro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.MultiDro
{
    public class MultiDigitalReadout : BasicControl, IMultiDroControl, IBasicControl
    {
        private const int DEFAULT_DECIMAL_PLACES = 2;
        /// <summary>
        /// Kept in creation order, so a readout's index here is its index in the array returned by
        /// CreateDigitalReadoutControls and the index carried by RemoveDataLink and
        /// DragDropDataLink.
        /// </summary>
        private List<DigitalReadoutControl> DigitalReadoutControls = new List<DigitalReadoutControl>();
        /// <summary>
        /// Sorted and free of nulls once SetAvailableDataLinks has run; while empty, the add item
        /// is disabled and OnAddDroClick does nothing.
        /// </summary>
        private List<DataLinkModel> availableDataLinks = new List<DataLinkModel>();
        private Alignment alignment;
        /// <summary>
        /// The open picker, or null; at most one is tracked at a time.
        /// </summary>
        private ToolStripDropDown dataLinkPickerDropDown;
        private TableLayoutPanel tableLayoutPanel;
        private IContainer components;

        /// <summary>
        /// Readouts currently counted as shown. Being a set, adding one twice has no effect. When
        /// it empties, the tile hides itself.
        /// </summary>
        private HashSet<DigitalReadoutControl> VisibleDataLinks = new HashSet<DigitalReadoutControl>();

        public event EventHandler<Tuple<int, int>> DragDropDataLink;
        public event EventHandler<int> RemoveDataLink;
        public event EventHandler<DataLinkModel> AddDataLinkSelected;
        public event EventHandler AlignmentChanged;

        /// <summary>
        /// Setting it does not re-lay out the table; the new value is only read by the next
        /// CreateDigitalReadoutControls call. AlignmentChanged fires only when the value really
        /// changes.
        /// </summary>
        public Alignment Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                if (alignment != value)
                {
                    alignment = value;
                    this.InvokeSafe(AlignmentChanged, this, EventArgs.Empty);
                }
            }
        }

        public MultiDigitalReadout()
        {
            InitializeComponent();
            PixelLayoutScaling.Apply(this, "MultiDigitalReadout", true);
            ShouldGrabFocus = false;
            // Starts as an empty grid in place of the 1x1 one set up in InitializeComponent, and
            // stays empty until CreateDigitalReadoutControls is called.
            tableLayoutPanel.ColumnCount = 0;
            tableLayoutPanel.RowCount = 0;
            tableLayoutPanel.Margin = Padding.Empty;
            tableLayoutPanel.Padding = Padding.Empty;
            tableLayoutPanel.BackColor = Theme.Canvas;
            mainContainer.Margin = Padding.Empty;
            mainContainer.Padding = Padding.Empty;
            ChromeMode = WidgetChromeMode.TelemetryTile;
            widgetMenu.HideMenuButton();
            widgetMenu.HideSaveButton();
        }

        /// <summary>
        /// Builds one readout parented to this tile. Its own context menu gets four items in front
        /// of the existing ones: add, remove, layout and a separator.
        /// </summary>
        private DigitalReadoutControl CreateDigitalReadoutControl()
        {
            DigitalReadoutControl droControl = new DigitalReadoutControl();
            droControl.Parent = this;

            ToolStripMenuItem addMenuItem = new ToolStripMenuItem()
            {
                Size = new Size(157, 22),
                Text = "Add channel..."
            };

            addMenuItem.Click += (sender, e) =>
            {
                OnAddDroClick(addMenuItem);
            };

            ToolStripMenuItem removeMenuItem = new ToolStripMenuItem()
            {
                Size = new Size(157, 22),
                Text = "Remove this channel"
            };
            removeMenuItem.Click += (sender, e) =>
            {
                // The index is looked up at click time, so it is the readout's current position in
                // DigitalReadoutControls.
                this.InvokeSafe(RemoveDataLink, this, DigitalReadoutControls.IndexOf(droControl));
            };

            ToolStripMenuItem layoutMenuItem = new ToolStripMenuItem()
            {
                Size = new Size(157, 22),
                Text = "Layout"
            };

            ToolStripMenuItem verticalMenuItem = new ToolStripMenuItem()
            {
                Text = Strings.Vertical
            };
            verticalMenuItem.Click += AlignVerticalClick;

            layoutMenuItem.DropDownItems.Add(verticalMenuItem);
            ToolStripMenuItem horizontalMenuItem = new ToolStripMenuItem()
            {
                Text = Strings.Horizontal
            };
            horizontalMenuItem.Click += AlignHorizontalClick;

            layoutMenuItem.DropDownItems.Add(horizontalMenuItem);

            ToolStripSeparator separator = new ToolStripSeparator();

            // Add to context menu
            droControl.ContextMenuStrip.Items.Insert(0, separator);
            // Each insert goes to position 0, so the items end up in reverse order of insertion:
            // add, remove, layout, then the separator above the readout's own items.
            droControl.ContextMenuStrip.Items.Insert(0, layoutMenuItem);
            droControl.ContextMenuStrip.Items.Insert(0, removeMenuItem);
            droControl.ContextMenuStrip.Items.Insert(0, addMenuItem);

            // Hide unavailable options
            droControl.ContextMenuStrip.Opening += (sender, e) =>
            {
                // Removing and layout only make sense with two or more readouts. With a single
                // readout only the add item and the separator show.
                bool multipleDros = DigitalReadoutControls.Count > 1;
                bool hasAvailableDataLinks = availableDataLinks.Count > 0;
                addMenuItem.Enabled = hasAvailableDataLinks;
                addMenuItem.Text = hasAvailableDataLinks ? "Add channel..." : "No datalinks available";
                removeMenuItem.Visible = multipleDros;
                layoutMenuItem.Visible = multipleDros;
                separator.Visible = true;
            };

            // DragDropEvent returns true only when both readouts are placed in the table.
            droControl.DragDropDigitalReadoutControl = DragDropEvent;

            return droControl;
        }

        /// <summary>
        /// Rebuilds every readout from scratch. Each one gets a 50 percent style, and percent
        /// styles share space in proportion, so three shown readouts get a third each. A hidden one
        /// later gets 0 so the others fill its space. A count of 0 leaves an empty table and hides
        /// the tile.
        /// </summary>
        public IDigitalReadoutControl[] CreateDigitalReadoutControls(int dataLinks)
        {
            this.InvokeIfRequired(() =>
            {
                // Clean up. The old readouts are unhooked first, as removing them may still raise
                // their VisibleChanged, which indexes the styles cleared here.
                foreach (DigitalReadoutControl control in DigitalReadoutControls)
                {
                    control.VisibleChanged -= DroControl_VisibleChanged;
                }
                tableLayoutPanel.ColumnCount = 0;
                tableLayoutPanel.RowCount = 0;
                tableLayoutPanel.ColumnStyles.Clear();
                tableLayoutPanel.RowStyles.Clear();
                tableLayoutPanel.Controls.Clear();
                foreach (DigitalReadoutControl control in DigitalReadoutControls)
                {
                    // Disposing also runs each readout's Disposed handler, which unhooks
                    // VisibleChanged a second time; removing a handler that is gone has no effect.
                    control.Dispose();
                }
                DigitalReadoutControls.Clear();

                if (Alignment == Alignment.Vertical)
                {
                    tableLayoutPanel.ColumnCount = 1;
                    tableLayoutPanel.RowCount = dataLinks;
                    tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                }
                else
                {
                    tableLayoutPanel.RowCount = 1;
                    tableLayoutPanel.ColumnCount = dataLinks;
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                }
                VisibleDataLinks.Clear();
                for (int i = 0; i < dataLinks; i++)
                {
                    // Because the readout's parent is this tile, its Visible reads false whenever
                    // the tile is hidden, which is why the check below also accepts a hidden tile.
                    DigitalReadoutControl droControl = CreateDigitalReadoutControl();
                    DigitalReadoutControls.Add(droControl);
                    // While the tile itself is not shown, a new readout counts as visible.
                    bool droShown = droControl.Visible || !Visible;
                    if (Alignment == Alignment.Vertical)
                    {
                        // A style is added for every readout, shown or not, so style indexes match
                        // indexes in DigitalReadoutControls as DroControl_VisibleChanged expects.
                        tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                        if (droShown)
                        {
                            tableLayoutPanel.Controls.Add(droControl);
                        }
                    }
                    else
                    {
                        tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                        if (droShown)
                        {
                            tableLayoutPanel.Controls.Add(droControl);
                        }
                    }

                    droControl.VisibleChanged += DroControl_VisibleChanged;
                    droControl.Disposed += (sender, e) =>
                    {
                        droControl.VisibleChanged -= DroControl_VisibleChanged;
                    };

                    if (droShown)
                    {
                        VisibleDataLinks.Add(droControl);
                    }
                }

                if (Alignment == Alignment.Vertical)
                {
                    // Only the shown readouts count toward rows or columns, e.g. 3 created with 1
                    // not shown gives 2.
                    tableLayoutPanel.RowCount = VisibleDataLinks.Count;
                }
                else
                {
                    tableLayoutPanel.ColumnCount = VisibleDataLinks.Count;
                }
                this.Visible = VisibleDataLinks.Count > 0;
            });
            
            // A copy of the list, so callers cannot change the tracked readouts through it.
            return DigitalReadoutControls.ToArray();
        }

        /// <summary>
        /// Keeps VisibleDataLinks and the size of each readout's table cell in line with that
        /// readout's visibility. The size goes to 50 when shown and 0 when hidden, and the tile is
        /// shown only while at least one readout is.
        /// </summary>
        private void DroControl_VisibleChanged(object sender, EventArgs e)
        {
            if (sender is DigitalReadoutControl droControl)
            {
                // Changes caused by a hidden container leave the tracked set as it is.
                if (Parent != null && !Parent.Visible)
                {
                    return;
                }
                // When nothing is shown, any change on a readout makes it and the tile visible
                // again. Setting its Visible here can raise this handler once more, which lands in
                // the branch below and re-adds it to the set harmlessly.
                if (VisibleDataLinks.Count == 0)
                {
                    Visible = true;
                    droControl.Visible = true;
                    VisibleDataLinks.Add(droControl);
                    if (Alignment == Alignment.Vertical)
                    {
                        tableLayoutPanel.RowStyles[DigitalReadoutControls.IndexOf(droControl)].Height = 50;
                    }
                    else
                    {
                        tableLayoutPanel.ColumnStyles[DigitalReadoutControls.IndexOf(droControl)].Width = 50;
                    }
                }
                else
                {
                    if (droControl.Visible)
                    {
                        VisibleDataLinks.Add(droControl);
                        if (Alignment == Alignment.Vertical)
                        {
                            tableLayoutPanel.RowStyles[DigitalReadoutControls.IndexOf(droControl)].Height = 50;
                        }
                        else
                        {
                            tableLayoutPanel.ColumnStyles[DigitalReadoutControls.IndexOf(droControl)].Width = 50;
                        }
                    }
                    else
                    {
                        // E.g. two readouts and the first is hidden: its style goes to 0, the
                        // second takes all the space, and the set keeps one entry, so the tile
                        // stays visible.
                        VisibleDataLinks.Remove(droControl);
                        if (Alignment == Alignment.Vertical)
                        {
                            tableLayoutPanel.RowStyles[DigitalReadoutControls.IndexOf(droControl)].Height = 0;
                        }
                        else
                        {
                            tableLayoutPanel.ColumnStyles[DigitalReadoutControls.IndexOf(droControl)].Width = 0;
                        }
                    }
                }
                Visible = VisibleDataLinks.Count > 0;
            }
        }

        private void AlignHorizontalClick(object sender, EventArgs e)
        {
            Alignment = Alignment.Horizontal;
        }

        private void AlignVerticalClick(object sender, EventArgs e)
        {
            Alignment = Alignment.Vertical;
        }

        /// <summary>
        /// Only readouts placed in the table can be dragged onto each other. The event carries
        /// source and destination indexes in DigitalReadoutControls; reordering itself is left to
        /// whoever handles it.
        /// </summary>
        private bool DragDropEvent(DigitalReadoutControl src, DigitalReadoutControl dst)
        {
            if (tableLayoutPanel.Contains(src) && tableLayoutPanel.Contains(dst))
            {
                int srcIndex = DigitalReadoutControls.IndexOf(src);
                int dstIndex = DigitalReadoutControls.IndexOf(dst);
                this.InvokeSafe(DragDropDataLink, this, new Tuple<int, int>(srcIndex, dstIndex));
                return true;
            }
            return false;
        }

        private void OnAddDroClick(ToolStripMenuItem menuItem)
        {
            if (availableDataLinks.Count == 0)
            {
                return;
            }

            // Falls back to the cursor when the item has no owning menu; otherwise the picker
            // opens at the menu's right edge, level with the clicked item.
            Point screenPoint = Cursor.Position;
            if (menuItem.Owner != null)
            {
                screenPoint = menuItem.Owner.PointToScreen(new Point(menuItem.Owner.Width - 1, menuItem.Bounds.Top));
            }

            // Posted through the message queue, so the picker opens after the current click
            // handling returns.
            BeginInvoke(new Action(() => ShowDataLinkPicker(screenPoint)));
        }

        private void ShowDataLinkPicker(Point screenPoint)
        {
            // Closing any earlier picker first keeps a single drop-down open and tracked.
            CloseDataLinkPicker();

            DataLinkPickerPopup picker = new DataLinkPickerPopup(availableDataLinks);
            ToolStripControlHost host = new ToolStripControlHost(picker)
            {
                AutoSize = false,
                Size = picker.Size,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };

            dataLinkPickerDropDown = new ToolStripDropDown()
            {
                AutoClose = true,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            dataLinkPickerDropDown.Items.Add(host);

            // A choice is raised as AddDataLinkSelected and then closes the picker.
            picker.DataLinkSelected += (sender, model) =>
            {
                this.InvokeSafe(AddDataLinkSelected, this, model);
                CloseDataLinkPicker();
            };
            picker.RequestClose += (sender, e) => CloseDataLinkPicker();
            dataLinkPickerDropDown.Closed += (sender, e) =>
            {
                // Clears the field only if this drop-down is still the tracked one, so a stale
                // drop-down closing late cannot drop a newer picker.
                if (ReferenceEquals(dataLinkPickerDropDown, sender))
                {
                    dataLinkPickerDropDown = null;
                }
            };

            dataLinkPickerDropDown.Show(screenPoint);
            picker.FocusSearch();
        }

        private void CloseDataLinkPicker()
        {
            ToolStripDropDown dropDown = dataLinkPickerDropDown;
            if (dropDown != null)
            {
                // The field is cleared before Close, so the Closed handler above finds no match
                // and leaves it alone.
                dataLinkPickerDropDown = null;
                dropDown.Close();
                // Mono keeps a closed drop-down as its keyboard capture and reads its handle on the
                // next click, so there it is left undisposed, as one that closes by itself.
                if (Type.GetType("Mono.Runtime") == null) dropDown.Dispose();
            }
        }

        /// <summary>
        /// Copies the list given. A null list becomes an empty one and null entries are dropped.
        /// The rest are sorted by the category's text, then by name: e.g. B/"x", A/"z", A/"y"
        /// becomes A/"y", A/"z", B/"x".
        /// </summary>
        public void SetAvailableDataLinks(IReadOnlyList<DataLinkModel> dataLinks)
        {
            availableDataLinks = (dataLinks ?? new List<DataLinkModel>())
                .Where(item => item != null)
                .OrderBy(item => item.Category.ToString())
                .ThenBy(item => item.Name)
                .ToList();
        }

        /// <summary>
        /// Releases the designer components container, then the base control and its child
        /// controls.
        /// </summary>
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
            tableLayoutPanel = new TableLayoutPanel();
            ((ISupportInitialize)markError).BeginInit();
            mainContainer.SuspendLayout();
            SuspendLayout();
            // 
            // mainContainer
            // 
            mainContainer.Controls.Add(tableLayoutPanel);
            mainContainer.Controls.SetChildIndex(tableLayoutPanel, 0);
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.ColumnCount = 1;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel.Size = new Size(142, 142);
            tableLayoutPanel.TabIndex = 0;
            // 
            // MultiDigitalReadout
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "MultiDigitalReadout";
            ((ISupportInitialize)markError).EndInit();
            mainContainer.ResumeLayout(false);
            mainContainer.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// The explicit IBasicControl members hand every subscription and value straight to the
        /// control's own Enter, Leave, Size and Location members, so interface users see ordinary
        /// control events.
        /// </summary>
        event EventHandler IBasicControl.Enter
        {
            add => Enter += value;
            remove => Enter -= value;
        }

        event EventHandler IBasicControl.Leave
        {
            add => Leave += value;
            remove => Leave -= value;
        }

        Size IBasicControl.Size
        {
            get => Size;
            set => Size = value;
        }

        event EventHandler IBasicControl.SizeChanged
        {
            add => SizeChanged += value;
            remove => SizeChanged -= value;
        }

        Point IBasicControl.Location
        {
            get => Location;
            set => Location = value;
        }

        event EventHandler IBasicControl.LocationChanged
        {
            add => LocationChanged += value;
            remove => LocationChanged -= value;
        }
    }
}
