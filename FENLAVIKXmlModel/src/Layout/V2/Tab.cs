/*
 * Describes one tab of a version-2 layout: a name, a display flag and the widgets it hosts. The
 * XmlArrayItem list on Widgets maps each concrete widget class to its own element name, so
 * XmlSerializer writes and reads the right subclass. Clone copies the name and flag and asks each
 * widget to clone itself, which keeps subclass fields through the virtual Widget.Clone.
 */
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.ObjectModel;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2
{
	[XmlRoot()]
	[Serializable]

	public class Tab : RecursiveBindableBase, ICloneable
	{
		private string name;
		private bool display;
		/// <summary>
		/// Only the widget types named in the XmlArrayItem attributes on Widgets can be read back
		/// into this collection.
		/// </summary>
		private ObservableCollection<Widget> widgets;

		/// <summary>
		/// Name of the tab
		/// </summary>
		[XmlElement("Name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				SetProperty(ref name, value);
			}
		}

		/// <summary>
		/// If the tab has to be displayed or not
		/// </summary>
		[XmlElement("Display", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public bool Display
		{
			get
			{
				return display;
			}
			set
			{
				SetProperty(ref display, value);
			}
		}

		/// <summary>
		/// Widgets that are hosted in the tab
		/// </summary>
		[XmlArray("Widgets", Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("GaugeWidget", Type = typeof(GaugeWidget), Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("DriverWidget", Type = typeof(DriverWidget), Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Table1DWidget", Type = typeof(Table1DWidget), Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Table2DWidget", Type = typeof(Table2DWidget), Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("HistogramWidget", Type = typeof(HistogramWidget), Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("TriggerLoggerWidget", Type = typeof(TriggerLoggerWidget), Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("DigitalReadoutWidget", Type = typeof(DigitalReadoutWidget), Form = XmlSchemaForm.Unqualified)]
		public ObservableCollection<Widget> Widgets
		{
			get
			{
				return widgets;
			}
			set
			{
				SetProperty(ref widgets, value);
			}
		}

		/// <summary>
		/// Returns Name, which is null for a tab that was never named.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public Tab ()
		{
			Widgets = new ObservableCollection<Widget>();
		}

		/// <summary>
		/// Builds a new collection and adds each widget's own Clone result in order, so adding or
		/// removing widgets on the copy leaves obj's list unchanged.
		/// </summary>
		protected Tab(Tab obj)
		{
			Widgets = new ObservableCollection<Widgets.Widget>();
			Name = obj.Name;
			Display = obj.Display;
			foreach (Widget widget in obj.Widgets)
			{
				Widgets.Add((Widget)widget.Clone());
			}
		}

		public object Clone()
		{
			return new Tab(this);
		}
	}
}
