using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    /// <summary>
    /// View model for a configurable driver parameter.
    /// </summary>
    /// <typeparam name="V"></typeparam>
    public class DriverParamWidgetModel<V> : BindableBase
    {
        /// <summary>
        /// Reference to main application.
        /// </summary>
        protected IApplicationModel applicationModel = null;

        /// <summary>
        /// Driver model the parameter belongs to.
        /// </summary>
        protected DriverModel driverModel = null;

        /// <summary>
        /// Index of parameter.
        /// </summary>
        protected int index = 0;

        /// <summary>
        /// Parameter value.
        /// </summary>
        protected V val = default;

        /// <summary>
        /// Reference to main application.
        /// </summary>
        public IApplicationModel ApplicationModel
        {
            get => applicationModel;
            // SetProperty raises change notification, so every base property can be bound by the
            // UI.
            protected set => SetProperty(ref applicationModel, value);
        }

        /// <summary>
        /// Driver model the parameter belongs to.
        /// </summary>
        public DriverModel DriverModel
        {
            get => driverModel;
            protected set => SetProperty(ref driverModel, value);
        }

        /// <summary>
        /// Index of parameter in drivers DriverParams array.
        /// </summary>
        public int Index 
        {
            get => index;
            protected set => SetProperty(ref index, value);
        }

        /// <summary>
        /// Parameter value.
        /// </summary>
        public V Value
        {
            // Only the derived models assign Value; they set it to mirror the driver model, which
            // stays the stored source.
            get => val;
            protected set => SetProperty(ref val, value);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="driverModel"></param>
        /// <param name="index"></param>
        public DriverParamWidgetModel(IApplicationModel applicationModel, DriverModel driverModel, int index)
        {
            // Only references and the index are stored here. Derived constructors read the value
            // at Index afterwards, so they need these set first.
            ApplicationModel = applicationModel;
            DriverModel = driverModel;
            Index = index;
        }
    }
}
