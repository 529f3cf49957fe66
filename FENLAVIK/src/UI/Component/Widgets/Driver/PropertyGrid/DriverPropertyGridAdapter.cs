/*
 * Presents a driver's configuration parameters to a property grid as the properties of one object,
 * by implementing custom type description. On construction, each visible parameter gets a property
 * descriptor holding this adapter, its index and a section name. Each such parameter is also
 * watched for changes. A change to its Value raises RefreshRequested so the host can redraw the
 * grid. Dispose removes those subscriptions and disposes the descriptors.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.Util;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FENLAVIK.UI.Component.Widgets.Driver.PropertyGrid
{
    internal sealed class DriverPropertyGridAdapter : ICustomTypeDescriptor, IDisposable
    {
        private readonly IApplicationModel applicationModel;
        private readonly DriverModel driverModel;
        private readonly IExtendedMessageBoxDialog messageBoxDialog;
        private readonly List<DriverConfigPropertyDescriptor> descriptors = new List<DriverConfigPropertyDescriptor>();

        public event EventHandler RefreshRequested;

        public DriverPropertyGridAdapter(
            IApplicationModel applicationModel,
            DriverModel driverModel,
            IExtendedMessageBoxDialog messageBoxDialog)
        {
            this.applicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));
            this.driverModel = driverModel ?? throw new ArgumentNullException(nameof(driverModel));
            this.messageBoxDialog = messageBoxDialog ?? throw new ArgumentNullException(nameof(messageBoxDialog));

            this.BuildDescriptors();
        }

        public DriverModel DriverModel => this.driverModel;

        public IApplicationModel ApplicationModel => this.applicationModel;

        public IExtendedMessageBoxDialog MessageBoxDialog => this.messageBoxDialog;


        public void RequestRefresh()
        {
            this.RefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Only visible parameters were subscribed in BuildDescriptors, so walking the
            // descriptors unsubscribes exactly that set.
            foreach (var descriptor in this.descriptors)
            {
                descriptor.Dispose();
                descriptor.Param.PropertyChanged -= this.OnParamPropertyChanged;
            }
            this.descriptors.Clear();
        }

        private void BuildDescriptors()
        {
            // A non-blank SectionName opens a section for that parameter and the ones after it.
            // For example, A("Main"), B(blank), C(hidden, "Advanced"), D(blank) puts A and B in
            // Main and D in Advanced.
            string currentSection = "Settings";
            for (int i = 0; i < this.driverModel.NumberOfConfigs; i++)
            {
                var param = this.driverModel.ConfigParams[i];
                if (!string.IsNullOrWhiteSpace(param.SectionName))
                {
                    currentSection = param.SectionName;
                }

                // The hidden check comes after the section update, so a hidden parameter can still
                // start a section.
                if (param.Hidden)
                {
                    continue;
                }

                var descriptor = new DriverConfigPropertyDescriptor(
                    this,
                    i,
                    currentSection);
                this.descriptors.Add(descriptor);

                // Hidden parameters are not subscribed, so changes to them never trigger a
                // refresh.
                param.PropertyChanged += this.OnParamPropertyChanged;
            }
        }

        private void OnParamPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Changes to any property other than Value are ignored.
            if (e.PropertyName.Equals(nameof(DriverModelParam.Value)))
            {
                this.RequestRefresh();
            }
        }

        public AttributeCollection GetAttributes() => AttributeCollection.Empty;

        /// <summary>
        /// The class and component names are both the driver's name.
        /// </summary>
        public string GetClassName() => this.driverModel.Name;

        public string GetComponentName() => this.driverModel.Name;

        public TypeConverter GetConverter() => new TypeConverter();

        public EventDescriptor GetDefaultEvent() => null;

        public PropertyDescriptor GetDefaultProperty() => null;

        public object GetEditor(Type editorBaseType) => null;

        public EventDescriptorCollection GetEvents(Attribute[] attributes) => EventDescriptorCollection.Empty;

        public EventDescriptorCollection GetEvents() => EventDescriptorCollection.Empty;

        /// <summary>
        /// The attribute filter is ignored, and every descriptor is returned in parameter order.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var list = this.descriptors.Cast<PropertyDescriptor>().ToArray();

            // The second argument makes the returned collection read-only.
            return new PropertyDescriptorCollection(list, true);
        }

        public PropertyDescriptorCollection GetProperties() => this.GetProperties(null);

        /// <summary>
        /// The adapter is returned as the owner of every descriptor.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) => this;
    }
}
