/*
 * Describes a digital readout widget for XmlSerializer: an integer alignment and a list of data
 * links written as DataLinks with DataLink items. It reports WidgetType.DigitalReadout, dispatches
 * to the visitor's DigitalReadoutWidget overload and clones by copying the base fields and cloning
 * each link.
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
	public class DigitalReadoutWidget : Widget
	{
		private int alignment;
		private ObservableCollection<DataLink> dataLinks;

		/// <summary>
		/// Type of the widget
		/// </summary>
		[XmlIgnore]
		public override WidgetType Type
		{
			get { return WidgetType.DigitalReadout; }
		}

		[XmlElement("Alignment", Form = XmlSchemaForm.Unqualified)]
		public int Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				SetProperty(ref alignment, value);
			}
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
		/// The static type of this picks the DigitalReadoutWidget overload of Visit at compile
		/// time.
		/// </summary>
		public override T Accept<T>(IWidgetVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public DigitalReadoutWidget() : base()
		{
			DataLinks = new ObservableCollection<DataLink>();
		}

		/// <summary>
		/// base(obj) copies the shared Widget fields first; the links then go into a new
		/// collection, so changing the copy's list leaves obj's list unchanged.
		/// </summary>
		protected DigitalReadoutWidget(DigitalReadoutWidget obj) : base(obj)
		{
			DataLinks = new ObservableCollection<DataLink>();
			Alignment = obj.Alignment;
			foreach (DataLink link in obj.DataLinks)
			{
				DataLinks.Add((DataLink)link.Clone());
			}
		}

		public override object Clone()
		{
			return new DigitalReadoutWidget(this);
		}
	}
}
