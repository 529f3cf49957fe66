/*
 * Hosts one application tab: a scrolling panel of widget controls, plus a menu strip item whose
 * check state raises TabSelected or TabDeselected. Right-clicking empty panel space opens a
 * context menu. Choosing an entry opens a searchable picker drop-down at the cursor, and the
 * picked data link or table is raised as an add request. That request carries the right-click
 * point and the visible area, both in scroll-independent layout coordinates. The picker contents
 * come from SetAvailableDefItems, and widget add, clear, show and hide go through
 * InvokeIfRequired.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.MultiDro;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Main
{
    public class ApplicationTab : UserControl, IApplicationTabView
    {
        public WidgetControlFactory WidgetControlFactory { get; set; }
        public ToolStripMenuItem TabToolStripItem { get; private set; }
        public event EventHandler TabSelected;
        public event EventHandler TabDeselected;
        public event EventHandler<CanvasAddDataLinkEventArgs> AddDroRequested;
        public event EventHandler<CanvasAddTableEventArgs> AddTableRequested;
        private ContextMenuStrip canvasContextMenu;
        private ToolStripMenuItem addDroMenuItem;
        private ToolStripMenuItem addTableMenuItem;
        /// <summary>
        /// Kept sorted by SetAvailableDefItems; an empty list disables the matching context menu
        /// entry.
        /// </summary>
        private List<DataLinkModel> availableDataLinks = new List<DataLinkModel>();
        private List<TableModel> availableTables = new List<TableModel>();
        /// <summary>
        /// Panel client coordinates of the last right-button press, with no scroll correction until
        /// CanvasLayoutPoint adds it; this, not the picker position, becomes the drop location.
        /// </summary>
        private Point lastCanvasRightClickPoint;
        /// <summary>
        /// The one open picker drop-down, or null when none is open.
        /// </summary>
        private ToolStripDropDown canvasPickerDropDown;
        private List<BasicControl> widgetControls = new List<BasicControl>();
        private IContainer components;
        private NoScrollToComponentPanel mainPanel;

        public ApplicationTab()
        {
            // mainPanel is created here and must exist before InitializeCanvasContextMenu attaches
            // the menu and mouse handler to it.
            InitializeComponent();
            PixelLayoutScaling.Apply(this, "ApplicationTab", true);
            InitializeTabStripItem();
            InitializeCanvasContextMenu();
            Dock = DockStyle.Fill;
            // Clicking bare canvas takes keyboard focus away from any widget.
            mainPanel.Click += (o, ev) => mainPanel.Focus();
            // The tab starts hidden until ShowTab is called.
            Hide();
        }

        private void InitializeCanvasContextMenu()
        {
            canvasContextMenu = new ContextMenuStrip();
            addDroMenuItem = new ToolStripMenuItem("Add DRO...");
            addTableMenuItem = new ToolStripMenuItem("Add Table...");

            // BeginInvoke runs the picker after the click handler returns, reading Cursor.Position
            // at that later moment.
            addDroMenuItem.Click += (o, ev) => BeginInvoke(new Action(() => ShowDroPicker(Cursor.Position)));
            addTableMenuItem.Click += (o, ev) => BeginInvoke(new Action(() => ShowTablePicker(Cursor.Position)));
            canvasContextMenu.Items.Add(addDroMenuItem);
            canvasContextMenu.Items.Add(addTableMenuItem);
            canvasContextMenu.Opening += CanvasContextMenu_Opening;

            mainPanel.ContextMenuStrip = canvasContextMenu;
            mainPanel.MouseDown += MainPanel_MouseDown;
        }

        private void MainPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                lastCanvasRightClickPoint = e.Location;
        }

        private void CanvasContextMenu_Opening(object sender, CancelEventArgs e)
        {
            var panelPoint = mainPanel.PointToClient(Cursor.Position);
            // The menu opens only over empty canvas: it is cancelled outside the client area or
            // over a visible direct child such as a widget.
            if (!mainPanel.ClientRectangle.Contains(panelPoint) || mainPanel.GetChildAtPoint(panelPoint, GetChildAtPointSkip.Invisible) != null)
            {
                e.Cancel = true;
                return;
            }

            // With nothing available, the entries stay visible but are disabled and relabelled.
            var hasDataLinks = availableDataLinks.Count > 0;
            var hasTables = availableTables.Count > 0;
            addDroMenuItem.Enabled = hasDataLinks;
            addDroMenuItem.Text = hasDataLinks ? "Add DRO..." : "No datalinks available";
            addTableMenuItem.Enabled = hasTables;
            addTableMenuItem.Text = hasTables ? "Add Table..." : "No tables available";
        }

        private void ShowDroPicker(Point screenPoint)
        {
            // Guards the deferred call in case the lists were emptied after the menu opened.
            if (availableDataLinks.Count == 0) return;
            var picker = new DataLinkPickerPopup(availableDataLinks);
            ShowPicker(picker, screenPoint, item =>
            {
                // The drop position comes from the recorded right-click, not from the screen point
                // where the picker was shown.
                if (item.Value is DataLinkModel dataLink)
                    this.InvokeSafe(AddDroRequested, this, new CanvasAddDataLinkEventArgs(dataLink, CanvasLayoutPoint(lastCanvasRightClickPoint), VisibleCanvasLayoutBounds()));
            });
        }

        private void ShowTablePicker(Point screenPoint)
        {
            if (availableTables.Count == 0) return;
            var picker = new DefItemPickerPopup(availableTables.Select(DefPickerItem.FromTable), "No DEF tables loaded", showTableFilters: true);
            ShowPicker(picker, screenPoint, item =>
            {
                if (item.Value is TableModel table)
                    this.InvokeSafe(AddTableRequested, this, new CanvasAddTableEventArgs(table, CanvasLayoutPoint(lastCanvasRightClickPoint), VisibleCanvasLayoutBounds()));
            });
        }

        private void ShowPicker(DefItemPickerPopup picker, Point screenPoint, Action<DefPickerItem> selected)
        {
            // Any earlier picker is closed first, so at most one is open.
            CloseCanvasPicker();
            var host = new ToolStripControlHost(picker) { AutoSize = false, Size = picker.Size, Margin = Padding.Empty, Padding = Padding.Empty };
            canvasPickerDropDown = new ToolStripDropDown { AutoClose = true, Padding = Padding.Empty, Margin = Padding.Empty };
            canvasPickerDropDown.Items.Add(host);
            // The caller's action runs before the drop-down closes.
            picker.ItemSelected += (o, item) => { selected(item); CloseCanvasPicker(); };
            picker.RequestClose += (o, ev) => CloseCanvasPicker();
            // The reference check stops a late Closed event from an older drop-down from clearing
            // the field that now holds a newer one.
            canvasPickerDropDown.Closed += (o, ev) => { if (ReferenceEquals(canvasPickerDropDown, o)) canvasPickerDropDown = null; };
            canvasPickerDropDown.Show(screenPoint);
            picker.FocusSearch();
        }

        private void CloseCanvasPicker()
        {
            var dropDown = canvasPickerDropDown;
            if (dropDown == null) return;
            // The field is cleared before Close so the Closed handler and any re-entrant call see
            // no open picker.
            canvasPickerDropDown = null;
            dropDown.Close();
            // Mono keeps a closed drop-down as its keyboard capture and reads its handle on the
            // next click, so there it is left undisposed, as one that closes by itself.
            if (Type.GetType("Mono.Runtime") == null) dropDown.Dispose();
        }

        private Point CanvasLayoutPoint(Point panelPoint)
        {
            // AutoScrollPosition is negative when scrolled, so subtracting it adds the offset:
            // scrolled 200 down, a click at Y 50 gives layout Y 50 - (-200) = 250.
            return new Point(panelPoint.X - mainPanel.AutoScrollPosition.X, panelPoint.Y - mainPanel.AutoScrollPosition.Y);
        }

        private Rectangle VisibleCanvasLayoutBounds()
        {
            // The origin is the scroll offset made positive; Math.Max keeps width and height at
            // least 1 when the panel has collapsed to zero size.
            return new Rectangle(-mainPanel.AutoScrollPosition.X, -mainPanel.AutoScrollPosition.Y, Math.Max(1, mainPanel.ClientSize.Width), Math.Max(1, mainPanel.ClientSize.Height));
        }

        private void InitializeTabStripItem()
        {
            TabToolStripItem = new ToolStripMenuItem("-")
            {
                BackColor = Theme.TABBackColorGeneral,
                ForeColor = Theme.TABTextColor,
                Font = Theme.UiBoldFont(8.25f),
                Padding = new Padding(10, 4, 10, 4),
                Margin = new Padding(1, 0, 1, 0)
            };
            // Only reacts to check changes made elsewhere: it recolours the tab and raises the
            // matching event.
            TabToolStripItem.CheckStateChanged += (o, ev) =>
            {
                if (TabToolStripItem.CheckState == CheckState.Checked)
                {
                    TabToolStripItem.BackColor = Theme.TABBackColorActive;
                    this.InvokeSafe(TabSelected, this, EventArgs.Empty);
                }
                else
                {
                    TabToolStripItem.BackColor = Theme.TABBackColorGeneral;
                    this.InvokeSafe(TabDeselected, this, EventArgs.Empty);
                }

            };
        }

        public IBasicControl AddWidgetControl(Widget widget, ISettings settings)
        {
            BasicControl widgetControl = null;
            this.InvokeIfRequired(() =>
            {
                // A null result is returned to the caller as is, with nothing tracked or added.
                widgetControl = WidgetControlFactory.CreateWidget(widget, settings);
                // A gauge widget has no control (see WidgetControlFactory), so nothing is added.
                if (widgetControl == null)
                    return;
                widgetControls.Add(widgetControl);
                mainPanel.Controls.Add(widgetControl);
                // Index 0 puts the new widget at the front of the z-order, above earlier widgets.
                mainPanel.Controls.SetChildIndex(widgetControl, 0);
            });
            return widgetControl;
        }

        public void ClearWidgets()
        {
            this.InvokeIfRequired(() =>
            {
                // Clearing the collection removes the controls without disposing them, so the
                // tracked widgets are disposed explicitly afterwards.
                mainPanel.Controls.Clear();
                foreach (BasicControl control in widgetControls)
                    control.Dispose();
                widgetControls.Clear();
            });
        }

        public void SetAvailableDefItems(IReadOnlyList<DataLinkModel> dataLinks, IReadOnlyList<TableModel> tables)
        {
            // A null list counts as empty and null entries are dropped. The result is a new list
            // ordered by category text, then name, so later changes to the caller's list are not
            // seen.
            availableDataLinks = (dataLinks ?? new List<DataLinkModel>())
                .Where(item => item != null)
                .OrderBy(item => item.Category.ToString())
                .ThenBy(item => item.Name)
                .ToList();
            availableTables = (tables ?? new List<TableModel>())
                .Where(item => item != null)
                .OrderBy(item => item.Category.ToString())
                .ThenBy(item => item.Name)
                .ToList();
        }

        public void ShowTab()
        {
            this.InvokeIfRequired(() => Show());
        }

        public void HideTab()
        {
            this.InvokeIfRequired(() => Hide());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel fills the control and scrolls automatically; auto-scaling is based on a 6 by
        /// 13 font unit.
        /// </summary>
        private void InitializeComponent()
        {
            mainPanel = new NoScrollToComponentPanel();
            SuspendLayout();
            mainPanel.AutoScroll = true;
            mainPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Location = new Point(0, 0);
            mainPanel.Name = "mainPanel";
            mainPanel.Size = new Size(150, 150);
            mainPanel.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mainPanel);
            Name = "ApplicationTab";
            ResumeLayout(false);
        }
    }
}
