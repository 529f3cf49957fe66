/*
 * Describes a histogram widget: a list of data links and a time frame stored as a long. It reports
 * WidgetType.Histogram, dispatches to the visitor's HistogramWidget overload and clones by copying
 * the time frame and cloning each link into a new collection.
 */
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Collections.ObjectModel;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets
{
	[XmlRoot]
	[Serializable]
	public class HistogramWidget : Widget
	{
		private ObservableCollection<DataLink> dataLinks;
		private long timeFrame;

		/// <summary>
		/// Type of the widget
		/// </summary>
		[XmlIgnore]
		public override WidgetType Type
		{
			get { return WidgetType.Histogram; }
		}

		[XmlArray("DataLinks", Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("DataLink", Form = XmlSchemaForm.Unqualified, Type = typeof(DataLink))]
		public ObservableCollection<DataLink> DataLinks
		{
			get
			{
				return dataLinks;
			}
			set
			{
				SetProperty(ref dataLinks, value);
			}
		}

		/// <summary>
		/// The time frame to display the widget
		/// </summary>
		[XmlElement("TimeFrame", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public long TimeFrame
		{
			get
			{
				return timeFrame;
			}
			set
			{
				SetProperty(ref timeFrame, value);
			}
		}

		/// <summary>
		/// Picks the HistogramWidget overload of IWidgetVisitor at compile time.
		/// </summary>
		public override T Accept<T>(IWidgetVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public HistogramWidget () : base()
		{
			DataLinks = new ObservableCollection<DataLink>();
		}
		/// <summary>
		/// Both constructors start DataLinks as an empty collection; the copy then adds a clone of
		/// each of obj's links in the same order.
		/// </summary>
		protected HistogramWidget(HistogramWidget obj) : base(obj)
		{
			DataLinks = new ObservableCollection<DataLink>();
			TimeFrame = obj.TimeFrame;

			foreach (DataLink link in obj.DataLinks)
			{
				DataLinks.Add((DataLink)link.Clone());
			}
		}

		public override object Clone()
		{
			return new HistogramWidget(this);
		}
	}
}
