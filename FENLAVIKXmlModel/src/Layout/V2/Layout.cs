/*
 * Holds the root of a version-2 layout for XmlSerializer: a version string, a settings object and
 * an ordered list of tabs. Each setter goes through SetProperty from the base class. Clone builds
 * a deep copy through the protected copy constructor, which clones the settings and every tab in
 * turn.
 */
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.General;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2
{
	using Settings = General.Settings;

	[XmlRoot("Layout")]
	[Serializable]
	public class Layout : RecursiveBindableBase, ICloneable
	{
		/// <summary>
		/// Version string for this format; neither constructor assigns it, so a new Layout has a
		/// null Version until a caller sets it.
		/// </summary>
		public static readonly string LAYOUT_VERSION_2 = "2.0";

		private string version;
		private Settings settings;
		private ObservableCollection<Tab> tabs;

		/// <summary>
		/// Layout's version
		/// </summary>
		[XmlAttribute("Version", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				SetProperty(ref version, value);
			}
		}

		/// <summary>
		/// Layout's settings
		/// </summary>
		[XmlElement("Settings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Settings Settings
		{
			get
			{
				return settings;
			}
			set
			{
				SetProperty(ref settings, value);
			}
		}

		/// <summary>
		/// All layout's tabs
		/// </summary>
		[XmlArray("Tabs", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ObservableCollection<Tab> Tabs
		{
			get
			{
				return tabs;
			}
			set
			{
				SetProperty(ref tabs, value);
			}
		}

		public Layout()
		{
			Tabs = new ObservableCollection<Tab>();
			Settings = new Settings();
		}

		/// <summary>
		/// Copies Version and clones Settings and each Tab into a fresh collection; obj.Settings
		/// must not be null, since Clone is called on it.
		/// </summary>
		protected Layout (Layout obj)
		{
			Tabs = new ObservableCollection<Tab>();
			Version = obj.Version;

			Settings = (Settings)obj.Settings.Clone();
			foreach (Tab tab in obj.Tabs)
			{
				Tabs.Add((Tab)tab.Clone());
			}
		}

		public object Clone()
		{
			return new Layout(this);
		}
	}
}
