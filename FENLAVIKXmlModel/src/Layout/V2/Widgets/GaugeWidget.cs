/*
 * Describes a gauge widget: one data link, a minimum and maximum value, optional warning
 * thresholds and a division count. Each optional threshold pairs with a Specified property, which
 * XmlSerializer reads to leave out an element whose value is null. Cloning copies the base fields,
 * clones the data link and copies the numeric values.
 */
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets
{
	[XmlRoot]
	[Serializable]
	public class GaugeWidget : Widget
	{
		private DataChannel.DataLink dataLink;
		private double minValue;
		private double maxValue;

		private double? minWarning;
		private double? maxWarning;

		private int divisions;

		/// <summary>
		/// Type of the widget
		/// </summary>
		[XmlIgnore]
		public override WidgetType Type
		{
			get { return WidgetType.Gauge; }
		}

		[XmlElement("DataLink", Form = XmlSchemaForm.Unqualified)]
		public DataLink DataLink
		{
			get
			{
				return dataLink;
			}
			set
			{
				SetProperty(ref dataLink, value);
			}
		}

		[XmlElement("MinValue", Form = XmlSchemaForm.Unqualified)]
		public double MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				SetProperty(ref minValue, value);
			}
		}

		[XmlElement("MaxValue", Form = XmlSchemaForm.Unqualified)]
		public double MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				SetProperty(ref maxValue, value);
			}
		}

		[XmlElement("MinWarning", Form = XmlSchemaForm.Unqualified)]
		public double? MinWarning
		{
			get
			{
				return minWarning;
			}
			set
			{
				SetProperty(ref minWarning, value);
			}
		}

		/// <summary>
		/// Follows XmlSerializer's Specified naming: when false, the MinWarning element is omitted
		/// on write. It has no setter and only mirrors whether minWarning holds a value.
		/// </summary>
		public bool MinWarningSpecified
		{
			get { return minWarning.HasValue; }
		}

		[XmlElement("MaxWarning", Form = XmlSchemaForm.Unqualified)]
		public double? MaxWarning
		{
			get
			{
				return maxWarning;
			}
			set
			{
				SetProperty(ref maxWarning, value);
			}
		}

		public bool MaxWarningSpecified
		{
			get { return maxWarning.HasValue; }
		}

		[XmlElement("Divisions", Form = XmlSchemaForm.Unqualified)]
		public int Divisions
		{
			get
			{
				return divisions;
			}
			set
			{
				SetProperty(ref divisions, value);
			}
		}

		public override T Accept<T>(IWidgetVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public GaugeWidget () : base ()
		{	}
		protected GaugeWidget(GaugeWidget obj) : base(obj)
		{
			// obj.DataLink must not be null, since Clone is called on it; the default constructor
			// leaves it null.
			DataLink = (DataLink)obj.DataLink.Clone();
			MinValue = obj.MinValue;
			MaxValue = obj.MaxValue;
			// Nullable doubles are value types, so assigning copies the threshold or the null
			// directly.
			MinWarning = obj.MinWarning;
			MaxWarning = obj.MaxWarning;
			Divisions = obj.Divisions;
		}

		public override object Clone()
		{
			return new GaugeWidget(this);
		}
	}
}
