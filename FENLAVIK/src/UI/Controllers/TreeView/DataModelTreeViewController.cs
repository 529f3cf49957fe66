using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component;
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Controllers.TreeView
{
    /// <summary>
    /// Fills the navigation tree with the device data model: one node per category holding its
    /// drivers, then data links, then tables, leaving out items not meant for the tree. A double
    /// click opens an item's default widget; a data link's menu also offers the other readouts.
    /// </summary>
    public class DataModelTreeViewController : TreeViewController<IDataModelTreeViewView, IDataModelTreeViewModel>
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Image keys of the tree view. A category's key is its name; a category without an image
        /// gets the generic one.
        /// </summary>
        public const string TABLE_KEY = "table";
        public const string DRIVER_KEY = "driver";
        public const string DATA_KEY = "data";
        public const string GENERIC_CATEG_KEY = "Generic_Categ";

        private WidgetCreator WidgetCreator { get; } = new WidgetCreator();

        public DataModelTreeViewController(IDataModelTreeViewView view, IDataModelTreeViewModel model) : base(view, model)
        {
            Fill();
        }

        protected override void TreeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IDataModelTreeViewModel.DeviceDataModel))
            {
                Fill();
            }
            else
            {
                base.TreeViewModel_PropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Rebuilds the whole tree and applies the current search text to it.
        /// </summary>
        private void Fill()
        {
            DeviceDataModel deviceDataModel = TreeViewModel.DeviceDataModel;

            TreeViewView.BeginUpdate();
            try
            {
                TreeViewView.ClearNodes();
                if (deviceDataModel != null)
                {
                    foreach (Category category in GetCategories(deviceDataModel))
                    {
                        AddCategory(deviceDataModel, category);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"{nameof(DataModelTreeViewController)}:{nameof(Fill)}:Exception:{ex}");
            }
            finally
            {
                TreeViewView.EndUpdate();
            }

            UpdateFilter(TreeViewModel.SearchText);
        }

        /// <summary>
        /// Categories holding at least one item for the tree, in the order of the known category
        /// list, then any others in the order met.
        /// </summary>
        private static List<Category> GetCategories(DeviceDataModel deviceDataModel)
        {
            List<Category> known = Categories.listOfCategories.ToList();
            IEnumerable<DataModel> items = deviceDataModel.AllDrivers.Values.Cast<DataModel>()
                .Concat(deviceDataModel.AllDataLinks.Values)
                .Concat(deviceDataModel.AllTables.Values)
                .Where(item => item.ViewInTree && item.Category != null);

            return items.Select(item => item.Category)
                .Distinct()
                .Select((category, order) => new { category, order, index = known.IndexOf(category) })
                .OrderBy(entry => entry.index < 0 ? int.MaxValue : entry.index)
                .ThenBy(entry => entry.order)
                .Select(entry => entry.category)
                .ToList();
        }

        private void AddCategory(DeviceDataModel deviceDataModel, Category category)
        {
            int categoryImage = ImageIndex(category.Name);
            if (categoryImage < 0)
            {
                categoryImage = ImageIndex(GENERIC_CATEG_KEY);
            }
            ITreeNode<Category> categoryNode = TreeViewView.AddNode(category, category.Name ?? string.Empty, categoryImage, categoryImage);

            int driverImage = ImageIndex(DRIVER_KEY);
            foreach (var driver in deviceDataModel.getDriversForCategory(category).Where(item => item.ViewInTree))
            {
                AddItem(categoryNode, driver, driverImage);
            }

            int dataImage = ImageIndex(DATA_KEY);
            foreach (var dataLink in deviceDataModel.getDataLinksForCategory(category).Where(item => item.ViewInTree))
            {
                ITreeNode<DataModel> node = AddItem(categoryNode, dataLink, dataImage);
                node.AddContextMenu("DRO", (sender, e) => WidgetCreator.Create(dataLink, WidgetType.DigitalReadout));
                node.AddContextMenu("DRO Histogram", (sender, e) => WidgetCreator.Create(dataLink, WidgetType.Histogram));
            }

            int tableImage = ImageIndex(TABLE_KEY);
            foreach (var table in deviceDataModel.getTablesForCategory(category).Where(item => item.ViewInTree))
            {
                AddItem(categoryNode, table, tableImage);
            }
        }

        private ITreeNode<DataModel> AddItem(ITreeNode<Category> categoryNode, DataModel dataModel, int image)
        {
            ITreeNode<DataModel> node = categoryNode.AddNode(dataModel, dataModel.Name ?? string.Empty, image, image);
            node.DoubleClick += (sender, e) => WidgetCreator.CreateDefault(dataModel);
            return node;
        }

        private int ImageIndex(string key)
        {
            return key != null ? TreeViewView.ImageIndexOfKey(key) : -1;
        }
    }
}
