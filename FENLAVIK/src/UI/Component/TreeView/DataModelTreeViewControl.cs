/*
 * Sets up a dark-styled tree view control whose nodes can show icons chosen by string key. The
 * constructor first runs InitializeComponent, then records the control width and replaces the
 * tree's image list with a 24x24, 32-bit one. It fills that list from embedded resources, each
 * image under one of the public key constants, and finally enables the primary navigation style.
 * LoadImage is the one path by which images are read, and any failure there stops construction.
 * Dispose releases the designer container before handing off to the base control.
 */
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.Util.Log;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.TreeView
{
    public class DataModelTreeViewControl : TreeViewControl, IDataModelTreeViewView, ITreeViewView
    {
        private static ILogger Logger = LogRepository.Instance["Core"];
        private static TaskDispatcher TaskDispatcher = TaskDispatcherRegistry.INSTANCE.GetLowSpeedDispatcher();

        /// <summary>
        /// These keys, and the category keys below, are the names the images are stored under in
        /// the tree's image list. A node shows an icon by using the same string as its image key,
        /// so changing a value here changes which icon lookups match.
        /// </summary>
        public static readonly string TABLE_KEY = "table";
        public static readonly string DRIVER_KEY = "driver";
        public static readonly string DATA_KEY = "data";

        public static readonly string INPUTS_CATEG_KEY = "Inputs";
        public static readonly string DIAG_CATEG_KEY = "Diagnostics";
        public static readonly string INJ_CATEG_KEY = "Injection";
        public static readonly string DBW_CATEG_KEY = "DBW";
        public static readonly string GENERIC_CATEG_KEY = "Generic_Categ";
        public static readonly string SYSTEM_CATEG_KEY = "System";
        public static readonly string MOTORSPORT_CATEG_KEY = "Motorsport";
        public static readonly string IGN_CATEG_KEY = "Ignition";
        public static readonly string KNOCK_CATEG_KEY = "Knock Control";
        public static readonly string ENV_CATEG_KEY = "Environmental";
        public static readonly string LIMITERS_CATEG_KEY = "Limiters";
        public static readonly string IDLE_CATEG_KEY = "Idle";
        public static readonly string LAMBDA_CATEG_KEY = "Lambda Control";
        public static readonly string INT_WB_CATEG_KEY = "Internal WB";
        public static readonly string STARTUP_CATEG_KEY = "Startup";
        public static readonly string BOOST_CATEG_KEY = "Boost";
        public static readonly string VVT_CATEG_KEY = "VVT";
        public static readonly string LOGGING_CATEG_KEY = "Datalogging";
        public static readonly string CAN_CATEG_KEY = "CAN";
        public static readonly string CUSTOM_CATEG_KEY = "GPTs";
        public static readonly string OIL_CATEG_KEY = "Oil Pump Ctrl.";
        public static readonly string EGT_CATEG_KEY = "EGT";
        public static readonly string PROTECTION_CATEG_KEY = "Engine Protection";
        public static readonly string GEAR_CATEG_KEY = "Gear Shift";
        public static readonly string HRTS_CATEG_KEY = "HRTs";

        /// <summary>
        /// Designer container released in Dispose. InitializeComponent does not assign it, so it
        /// stays null unless set elsewhere.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Taken in the constructor after InitializeComponent, so it reflects the width at that
        /// point. HiddenTreeWidth is fixed there at 10 pixels.
        /// </summary>
        private int InitialTreeWidth { get; set; }
        private int HiddenTreeWidth { get; set; }
        /// <summary>
        /// Reads through to the tree's own list, so it only points at the icon set once the
        /// constructor has replaced that list.
        /// </summary>
        private ImageList ImageList { get => this.treeView.ImageList; }

        public DataModelTreeViewControl()
        {
            // Must run before the lines below, which read Width and set up the tree that
            // InitializeComponent has just styled.
            this.InitializeComponent();
            this.InitialTreeWidth = this.Width;
            this.HiddenTreeWidth = 10;
            // Size and colour depth are set before any image is added. Every icon is drawn at
            // 24x24, and the 32-bit depth keeps per-pixel transparency.
            this.treeView.ImageList = new ImageList();
            this.treeView.ImageList.ImageSize = new System.Drawing.Size(24, 24);
            this.treeView.ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            // Each image is added under its key constant. If any resource fails to load, LoadImage
            // throws and the constructor aborts, so the control is never half-built with a partial
            // icon set.
            this.treeView.ImageList.Images.Add(TABLE_KEY, this.LoadImage(DradaZa.ResourcePaths.TABLE_IMG));
            this.treeView.ImageList.Images.Add(DATA_KEY, this.LoadImage(DradaZa.ResourcePaths.DATA_IMG));
            this.treeView.ImageList.Images.Add(DRIVER_KEY, this.LoadImage(DradaZa.ResourcePaths.DRIVER_IMG));
            this.treeView.ImageList.Images.Add(INPUTS_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.INPUTS_CATEG_IMG));
            this.treeView.ImageList.Images.Add(DIAG_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.DIAG_CATEG_IMG));
            this.treeView.ImageList.Images.Add(INJ_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.INJECTION_CATEG_IMG));
            this.treeView.ImageList.Images.Add(DBW_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.DBW_CATEG_IMG));
            this.treeView.ImageList.Images.Add(GENERIC_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.GENERIC_CATEG_IMG));
            this.treeView.ImageList.Images.Add(SYSTEM_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.SYSTEM_CATEG_IMG));
            this.treeView.ImageList.Images.Add(MOTORSPORT_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.MOTORSPORT_CATEG_IMG));
            this.treeView.ImageList.Images.Add(IGN_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.IGNITION_CATEG_IMG));
            this.treeView.ImageList.Images.Add(KNOCK_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.KNOCK_CATEG_IMG));
            this.treeView.ImageList.Images.Add(ENV_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.ENV_CATEG_IMG));
            this.treeView.ImageList.Images.Add(LIMITERS_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.LIMITERS_CATEG_IMG));
            this.treeView.ImageList.Images.Add(IDLE_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.IDLE_CATEG_IMG));
            this.treeView.ImageList.Images.Add(LAMBDA_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.LAMBDA_CATEG_IMG));
            this.treeView.ImageList.Images.Add(INT_WB_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.INT_WB_CATEG_IMG));
            this.treeView.ImageList.Images.Add(STARTUP_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.STARTUP_CATEG_IMG));
            this.treeView.ImageList.Images.Add(BOOST_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.BOOST_CATEG_IMG));
            this.treeView.ImageList.Images.Add(VVT_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.VVT_CATEG_IMG));
            this.treeView.ImageList.Images.Add(LOGGING_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.LOGGING_CATEG_IMG));
            this.treeView.ImageList.Images.Add(CAN_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.CAN_CATEG_IMG));
            this.treeView.ImageList.Images.Add(CUSTOM_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.CUSTOM_CATEG_IMG));
            this.treeView.ImageList.Images.Add(OIL_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.OIL_CATEG_IMG));
            this.treeView.ImageList.Images.Add(EGT_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.EGT_CATEG_IMG));
            this.treeView.ImageList.Images.Add(PROTECTION_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.PROTECTION_CATEG_IMG));
            this.treeView.ImageList.Images.Add(GEAR_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.GEAR_CATEG_IMG));
            this.treeView.ImageList.Images.Add(HRTS_CATEG_KEY, this.LoadImage(DradaZa.ResourcePaths.HRTS_CATEG_IMG));
            // Called last, after the image list is complete.
            this.EnablePrimaryNavigationStyle();
        }

        /// <summary>
        /// Reads an embedded resource by path and decodes it with Image.FromStream. The stream is
        /// left open because GDI+ may read from it for as long as the image lives. Any exception is
        /// rethrown as InvalidOperationException naming the path, with the original kept as the
        /// inner exception.
        /// </summary>
        private Image LoadImage(string resourcePath)
        {
            try
            {
                return Image.FromStream(DradaZa.ResourceHelper.GetEmbeddedResourceAsStream(resourcePath));
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Failed to load embedded image [{resourcePath}]", e);
            }
        }

        /// <summary>
        /// Standard dispose pattern. The container is disposed only on an explicit Dispose
        /// (disposing true) and when it exists, and base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup that colours the tree background dark grey (64,64,64). It also sets
        /// font-based auto scaling from a 6x13 baseline. Layout is suspended so these changes apply
        /// in one pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // treeview
            //
            this.treeView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            //
            // DataModelTreeViewControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Name = "DataModelTreeViewControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
