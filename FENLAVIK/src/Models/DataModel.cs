/*
 * Base for XML-mapped device data items: an id, a main category, extra categories and view flags.
 * Setting either category property also registers the names in the shared Categories list.
 * Comparison and merging in the base only check that the Ids match; subclasses add their own
 * checks.
 */
using FENLAVIK.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace FENLAVIK.Models
{
    public class DataModel
    {
        [XmlIgnore]
        protected static ILogger Logger = LogRepository.Instance["Core"];

        [XmlElement(ElementName = "id")]
        public ushort Id { get; set; }

        /// <summary>
        /// The getter projects category names; the setter replaces the list and registers each
        /// name. LINQ's Select throws ArgumentNullException on a null array.
        /// </summary>
        [XmlArray(ElementName = "NewCategoriesXML")]
        public string[] NewCategoriesXML
        {
            get {
                return NewCategories.Select(C => C.Name).ToArray();
            }
            set {
                NewCategories = value.Select(N => new FENLAVIK.Models.Data.CategoryB(N)).ToList();
                foreach (Models.Data.CategoryB Category in NewCategories)
                {
                    Models.Data.Categories.AddCategory(Category.Name);
                }
            }
        }

        [XmlElement(ElementName = "ViewInTree")]
        public bool ViewInTree { get; set; }

        [XmlElement(ElementName = "BoardSpecific")]
        public bool BoardSpecific { get; set; }

        /// <summary>
        /// Returns null until a category is set; each set also registers the name globally.
        /// </summary>
        [XmlElement(ElementName = "category")]
        public string Category
        {
            get {
                return _category?.Name;
            }
            set {
                _category = new Models.Data.CategoryB(value);
                FENLAVIK.Models.Data.Categories.AddCategory(value);
            }
        }

        [XmlIgnore]
        public FENLAVIK.Models.Data.CategoryB _category { get; private set; }

        [XmlIgnore]
        public List<FENLAVIK.Models.Data.CategoryB> NewCategories { get; private set; }

        [XmlIgnore]
        public bool NVMDirty { get; set; } = false;

        [XmlIgnore]
        public Type ModelType;

        public DataModel() 
        {
            NewCategories = new List<FENLAVIK.Models.Data.CategoryB>();
        }

        public DataModel(Type type)
        {
            NewCategories = new List<FENLAVIK.Models.Data.CategoryB>();
            ModelType = type;
        }

        public virtual bool RequiresSavingToNVM()
        {
            return NVMDirty;
        }

        /// <summary>
        /// The base returns 0 for every model.
        /// </summary>
        public virtual ushort GetHash()
        {
            return 0;
        }

        public virtual bool GetComparisonReport(DataModel otherModel, ref string comparisonReport)
        {
            if(otherModel == null || otherModel.Id != this.Id)
            {
                comparisonReport = "Incompatible types";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies each public read-write property of this object's runtime type from model. Only
        /// null references are skipped; value-type properties box to non-null and are always
        /// copied.
        /// </summary>
        protected void CopyProperties(DataModel model)
        {
            PropertyInfo[] properties = this.GetType().GetProperties();
            foreach (PropertyInfo prop in properties)
            {
                if (prop.CanRead && prop.CanWrite)
                {
                    object value = prop.GetValue(model);
                    if (value != null)
                    {
                        prop.SetValue(this, value);
                    }
                }
            }
        }


        /// <summary>
        /// A null argument is ignored, while a different Id throws.
        /// </summary>
        public virtual void MergeWith(DataModel model)
        {
            if(model == null)
            {
                return;
            }

            if (this.Id != model.Id)
            {
                throw new Exception("Incompatible types");
            }
        }
    }
}
