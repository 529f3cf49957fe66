/*
 * Builds a tree of categories whose children are the drivers, data links and tables that the
 * device data model lists for each category, and turns user picks into LoadWidget events. SetVals
 * must run before Fill, because Fill reads the stored DeviceDataModel and looks up icons in the
 * image list that SetVals loads. A double click opens a model's default widget. Each data link
 * node also carries its own right-click menu for choosing a readout, a gauge or a readout
 * histogram. The model travels in node and menu Tag properties and is cast back to DataModel in
 * the handlers.
 */
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FENLAVIK.Models.ECUModels.Data;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Properties;
using Settings = FENLAVIK.Properties.Settings;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Controllers;
using FENLAVIK.UI.Forms.View;
using FENLAVIK.UI.Forms.View.Settings;

namespace FENLAVIK.UI
{
    public class METreeView : TreeView
    {
        /// <summary>
        /// Source of the per-category drivers, data links and tables; set by SetVals and read by
        /// Fill.
        /// </summary>
        private DeviceDataModel DeviceDataModel;
        private ImageList TreeIcons = new ImageList();
        private ImageList NodeIcons = new ImageList();
        private ContextMenuStrip dataLinkModelRightClick;
        private ToolStripMenuItem gaugeOption;
        
        private ToolStripMenuItem droPlotOption;
        private ToolStripMenuItem multiDroOption;
        
        /// <summary>
        /// Raised with the chosen model and widget type; listeners do the actual widget creation.
        /// </summary>
        public delegate void LoadWidgetHandler(DataModel model, WidgetTypes type);
        public event LoadWidgetHandler LoadWidget;

        public METreeView()
        : base()
        {
        }

        /// <summary>
        /// Clears both image lists first, so a repeated call starts from empty lists; each image is
        /// read from disk by Image.FromFile, which throws if the file is missing.
        /// </summary>
        public void SetVals(string treeIconsPath, string nodesIconsPath, DeviceDataModel deviceDataModel)
        {
            TreeIcons.Images.Clear();
            NodeIcons.Images.Clear();
            this.DeviceDataModel = deviceDataModel;

            this.BackColor = Theme.ApplicationBackColour;
            this.ForeColor = Theme.ForeTextColor;
            this.LineColor = Theme.SelectedHighlightColor;
            TreeIcons.Images.Add("sensors", Image.FromFile(Path.Combine(treeIconsPath + "sensors.png")));
            TreeIcons.Images.Add("table", Image.FromFile(Path.Combine(nodesIconsPath + "table.png")));
            TreeIcons.Images.Add("outputs", Image.FromFile(Path.Combine(treeIconsPath + "outputs.png")));
            TreeIcons.Images.Add("ignition", Image.FromFile(treeIconsPath + "ignition.png"));
            TreeIcons.Images.Add("fuel", Image.FromFile(treeIconsPath + "fuel.png"));
            TreeIcons.Images.Add("system", Image.FromFile(treeIconsPath + "system.png"));
            TreeIcons.Images.Add("idle", Image.FromFile(treeIconsPath + "system.png"));
            TreeIcons.Images.Add("data", Image.FromFile(nodesIconsPath + "data.png"));
            TreeIcons.Images.Add("table", Image.FromFile(nodesIconsPath + "table.png"));
            TreeIcons.Images.Add("driver", Image.FromFile(nodesIconsPath + "driver.png"));



            // Fill takes node image indexes from this list through IndexOfKey, so the list must be
            // loaded before nodes are built; a key that is not present gives -1.
            this.ImageList = TreeIcons;
        }

        /// <summary>
        /// Rebuilds the tree from scratch. Items with ViewInTree false are left out, but a category
        /// node is still added even when every one of its children is skipped.
        /// </summary>
        public void Fill(IEnumerable<CategoryB> treeItems)
        {
            this.Nodes.Clear();
            foreach (var category in treeItems)
            {
                TreeNode catTN = new TreeNode(category.ToString());
                foreach (var driver in DeviceDataModel.getDriversForCategory(category))
                {
                    if (!driver.ViewInTree)
                        continue;
                    TreeNode driverTN = new TreeNode(driver.Name, TreeIcons.Images.IndexOfKey("driver"), TreeIcons.Images.IndexOfKey("driver"));
                    driverTN.Tag = driver;
                    catTN.Nodes.Add(driverTN);
                }
                foreach (var datalink in DeviceDataModel.getDataLinksForCategory(category))
                {
                    if (!datalink.ViewInTree)
                        continue;
                    TreeNode datalinkTN = new TreeNode(datalink.Name, TreeIcons.Images.IndexOfKey("data"), TreeIcons.Images.IndexOfKey("data"));
                    datalinkTN.Tag = datalink;

                    // A new menu is built for each data link, and its Tag holds that data link, so
                    // the click handlers can reach the model through the clicked item's Owner.
                    dataLinkModelRightClick = new ContextMenuStrip();

                    multiDroOption = new ToolStripMenuItem();
                    multiDroOption.Text = "DRO";
                    multiDroOption.Click += MultiDroOption_Click;
                    
                    gaugeOption = new ToolStripMenuItem();
                    gaugeOption.Text = "Gauge";
                    gaugeOption.Click += GaugeOption_Click;

                    droPlotOption = new ToolStripMenuItem();
                    droPlotOption.Text = "DRO Histogram";
                    droPlotOption.Click += DroPlotOption_Click;

                    dataLinkModelRightClick.Tag = datalink;
                    dataLinkModelRightClick.Items.AddRange(new[] {multiDroOption, gaugeOption, droPlotOption });

                    datalinkTN.ContextMenuStrip = dataLinkModelRightClick;

                    catTN.Nodes.Add(datalinkTN);
                }
                foreach (var table in DeviceDataModel.getTablesForCategory(category))
                {
                    if (!table.ViewInTree)
                        continue;

                    TreeNode tableTN = new TreeNode(table.Name, TreeIcons.Images.IndexOfKey("table"), TreeIcons.Images.IndexOfKey("table"));
                    tableTN.Tag = table;
                    catTN.Nodes.Add(tableTN);
                }
                catTN.Collapse();
                this.Nodes.Add(catTN);
            }
        }

        private void InitializeComponent() 
        {
            this.SuspendLayout();

            this.LineColor = System.Drawing.Color.Black;
         
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Level 0 nodes are categories with no model in Tag, so only deeper nodes are handled.
        /// DefaultWidgetType picks a driver view for drivers, a multi readout for data links, and
        /// OneDView or TwoDView for tables (a table with Rows == 1 gives OneDView). It throws
        /// ArgumentException for any other model.
        /// </summary>
        public void NodeMouseDoubleClicked(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Level >= 1)
            {
                var dataModel = (DataModel) e.Node.Tag;
                LoadWidget?.Invoke(dataModel, dataModel.DefaultWidgetType());
            }
        }

        /// <summary>
        /// Each menu handler walks from the clicked item to its owning menu and casts that menu's
        /// Tag, set in Fill, back to DataModel; the handlers differ only in the widget type they
        /// pass on.
        /// </summary>
        private void MultiDroOption_Click(object sender, EventArgs e)
        {
            var dataModel = (DataModel) ((sender as ToolStripMenuItem).Owner as ContextMenuStrip).Tag;
            LoadWidget?.Invoke(dataModel, WidgetTypes.MultiDigitalReadOut);
        }

        private void DroPlotOption_Click(object sender, EventArgs e)
        {
            var dataModel = (DataModel) ((sender as ToolStripMenuItem).Owner as ContextMenuStrip).Tag;
            LoadWidget?.Invoke(dataModel, WidgetTypes.DigitalReadOutHistogram);
        }

        private void GaugeOption_Click(object sender, EventArgs e)
        {
            var dataModel = (DataModel)((sender as ToolStripMenuItem).Owner as ContextMenuStrip).Tag;
            LoadWidget?.Invoke(dataModel, WidgetTypes.GaugeStyle1);
        }
    }
}
