/*
 * Describes a one-dimensional table widget holding a Table channel and an optional splitter
 * distance, with a Specified property so XmlSerializer omits SplitterDistance when it is null.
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
	public class Table1DWidget : Widget
	{
		private DataChannel.Table table;
		private int? splitterDistance;

		/// <summary>
		/// Type of the widget
		/// </summary>
		[XmlIgnore]
		public override WidgetType Type
		{
			// Type has no setter and is ignored by XmlSerializer; the Table1DWidget element name
			// in Tab's XmlArrayItem list is what makes the reader build this class.
			get { return WidgetType.Table; }
		}

		[XmlElement("Table", Form = XmlSchemaForm.Unqualified)]
		public DataChannel.Table Table
		{
			get
			{
				return table;
			}
			set
			{
				SetProperty(ref table, value);
			}
		}

		[XmlElement("SplitterDistance", Form = XmlSchemaForm.Unqualified)]
		public int? SplitterDistance
		{
			get
			{
				return splitterDistance;
			}
			set
			{
				SetProperty(ref splitterDistance, value);
			}
		}

		public bool SplitterDistanceSpecified { get { return SplitterDistance.HasValue; } }

		public override T Accept<T>(IWidgetVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public Table1DWidget () : base ()
		{ }
		protected Table1DWidget(Table1DWidget obj) : base(obj)
		{
			// obj.Table must be set, since Clone is called on it; SplitterDistance is copied as
			// is, null included.
			Table = (DataChannel.Table)obj.Table.Clone();
			SplitterDistance = obj.SplitterDistance;
		}

		public override object Clone()
		{
			return new Table1DWidget(this);
		}
	}
}
