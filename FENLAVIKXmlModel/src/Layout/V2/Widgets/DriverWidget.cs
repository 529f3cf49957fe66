/*
 * Describes a widget bound to one driver channel, serialized as a Driver element; it reports
 * WidgetType.Driver and clones by copying base fields and cloning the driver.
 */
using FENLAVIK.Util.ComponentModel;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets
{
	[XmlRoot]
	[Serializable]
	public class DriverWidget : Widget
	{
		private DataChannel.Driver driver;

		/// <summary>
		/// Type of the widget
		/// </summary>
		[XmlIgnore]
		public override WidgetType Type
		{
			get { return WidgetType.Driver; }
		}

		[XmlElement("Driver", Form = XmlSchemaForm.Unqualified)]
		public DataChannel.Driver Driver
		{
			get
			{
				return driver;
			}
			set
			{
				SetProperty(ref driver, value);
			}
		}

		public override T Accept<T>(IWidgetVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public DriverWidget () : base()
		{	}

		protected DriverWidget(DriverWidget obj) : base(obj)
		{
			// obj.Driver must be set before cloning, because Clone is called on it; the default
			// constructor leaves Driver null.
			Driver = (DataChannel.Driver)obj.Driver.Clone();
		}

		public override object Clone()
		{
			return new DriverWidget(this);
		}
	}
}
