/*
 * Version 2 layout settings that keep value warnings in a dictionary keyed by Id. XmlSerializer
 * never sees the dictionary itself. It goes through the ValueWarnings array property, which
 * rebuilds the dictionary on read and takes a snapshot of it on write. ChangeWarning is the only
 * method that raises WarningChanged. Clone makes a deep copy of the warnings, but the copy has no
 * event subscribers.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Xml.Model.Layout.V2.General.Warnings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.General
{
    [Serializable]
    [XmlRoot("Settings")]
    public class Settings : ISettings
    {
        [XmlIgnore]
        private Dictionary<ushort, ValueWarning> _valueWarnings = new Dictionary<ushort, ValueWarning>();

        /// <summary>
        /// The getter returns a new array each time, so editing that array does not change the
        /// settings. The setter clears the dictionary first. A null value leaves it empty, and when
        /// two entries share an Id the later one wins.
        /// </summary>
        [XmlArray("ValueWarnings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ValueWarning[] ValueWarnings
        {
            get { return _valueWarnings.Values.ToArray(); }
            set { _valueWarnings.Clear(); if (value != null) { foreach (ValueWarning valueWarning in value) _valueWarnings[valueWarning.Id] = valueWarning; } }
        }

        public event EventHandler<Tuple<ushort, IValueWarning>> WarningChanged;

        public Settings() { }
        protected Settings(Settings obj)
        {
            // Each warning is cloned, so changing a warning in the copy does not affect the
            // source.
            foreach (ValueWarning vw in obj.ValueWarnings) _valueWarnings[vw.Id] = (ValueWarning)vw.Clone();
        }

        /// <summary>
        /// When both limits are null, any warning for the id is removed, the event is raised with
        /// null, and the removed warning is returned. If no warning existed, the method returns
        /// null and raises no event. Otherwise a new ValueWarning replaces any old one, the event
        /// carries the new warning, and that warning is returned. For example, ChangeWarning(7,
        /// null, 90) stores and returns a warning for id 7 that has only a maximum.
        /// </summary>
        public IValueWarning ChangeWarning(ushort id, float? minWarning, float? maxWarning)
        {
            ValueWarning vw = null;

            if (minWarning == null && maxWarning == null)
            {
                if (_valueWarnings.TryGetValue(id, out vw))
                {
                    _valueWarnings.Remove(id);
                    this.InvokeSafe(WarningChanged, this, new Tuple<ushort, IValueWarning>(id, null));
                }
            }
            else
            {
                vw = new ValueWarning(id, minWarning, maxWarning);
                _valueWarnings[id] = vw;
                this.InvokeSafe(WarningChanged, this, new Tuple<ushort, IValueWarning>(id, vw));
            }

            return vw;
        }

        /// <summary>
        /// Returns null when the id has no warning.
        /// </summary>
        public IValueWarning GetWarning(ushort id)
        {
            ValueWarning vw = null;
            _valueWarnings.TryGetValue(id, out vw);
            return vw;
        }

        public object Clone() { return new Settings(this); }
    }
}
