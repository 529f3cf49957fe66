/*
 * Exposes one custom CAN receive signal to a PropertyGrid. Each property reads the signal
 * directly, and each setter writes the value back and then raises Changed. Scale, offset and
 * fallback are stored as float and shown through Display. The target channel is edited by name:
 * the getter maps the stored link ID to a name, and the setter maps a chosen name back to an ID.
 * ChannelNameConverter fills the dropdown from GetChannelNames, so the list and the setter both
 * use the ViewInTree links matched by name ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.CustomCan;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Property grid view model for one custom CAN rx signal. Mutates the model directly and raises
    /// Changed after every edit. Start bit and length are set by dragging on the bit grid and are
    /// read-only here.
    /// </summary>
    internal sealed class RxSignalPropertyAdapter
    {
        /// <summary>
        /// Shown for link ID 0 and offered first in the dropdown; choosing it clears the target.
        /// </summary>
        public const string NoChannel = "(none)";

        private readonly CustomCanRxSignal signal;
        private readonly IApplicationModel applicationModel;

        public event EventHandler Changed;

        public RxSignalPropertyAdapter(CustomCanRxSignal signal, IApplicationModel applicationModel)
        {
            this.signal = signal;
            this.applicationModel = applicationModel;
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>float(ToString("R")) round-trips the displayed shortest digits instead of
        /// exposing the widened-float noise (1.7 -> 1.7000000476837158) in the grid.</summary>
        private static double Display(float value)
        {
            return double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        [Category("Variable Settings"), DisplayName("Start Bit"), Description("Set by dragging on the bit grid.")]
        public int StartBit => signal.StartBit;

        [Category("Variable Settings"), DisplayName("Bit Length"),
         Description("Set by dragging on the bit grid. Float32 signals are always 32 bits.")]
        public int BitLength => signal.BitLength;

        [Category("Variable Settings"), DisplayName("Data Format"),
         Description("Unsigned, Signed, Bool (0/1, multiplier and offset not applied) or Float32 (IEEE-754, exactly 32 bits).")]
        public CustomCanSignalFormat DataFormat
        {
            get { return signal.Format; }
            set
            {
                signal.Format = value;
                // Float32 forces 32 bits before Changed fires. Switching back to another format
                // keeps the 32 bits until a new length is dragged.
                if (value == CustomCanSignalFormat.Float32) signal.BitLength = 32;
                OnChanged();
            }
        }

        [Category("Variable Settings"), Description("Channel value = raw * Multiplier + Offset.")]
        public double Multiplier
        {
            get { return Display(signal.Mult); }
            // The value is narrowed to float on write, so the grid then shows the nearest float,
            // and a double too large for float becomes infinity.
            set { signal.Mult = (float)value; OnChanged(); }
        }

        [Category("Variable Settings"), Description("Channel value = raw * Multiplier + Offset.")]
        public double Offset
        {
            get { return Display(signal.Offset); }
            set { signal.Offset = (float)value; OnChanged(); }
        }

        [Category("Fall-Back Settings"), DisplayName("TimeOut Ms"),
         Description("0 = no timeout. When no frame arrives for this long, the fallback value is written once into the target channel.")]
        public int TimeOutMs
        {
            get { return signal.TimeoutMs; }
            // The value is clamped to the ushort range before the cast, so -5 stores 0 and 70000
            // stores 65535 instead of wrapping.
            set { signal.TimeoutMs = (ushort)Math.Max(0, Math.Min(ushort.MaxValue, value)); OnChanged(); }
        }

        [Category("Fall-Back Settings"), DisplayName("Fallback Value")]
        public double FallbackValue
        {
            get { return Display(signal.Fallback); }
            set { signal.Fallback = (float)value; OnChanged(); }
        }

        [Category("Target"), DisplayName("Write to Channel"),
         Description("The data channel this signal writes into. While the message is enabled, custom CAN takes over the channel."),
         TypeConverter(typeof(ChannelNameConverter))]
        public string WriteToChannel
        {
            get
            {
                if (signal.DstLinkId == 0) return NoChannel;
                var link = applicationModel.DeviceDataModel?.GetDataLink(signal.DstLinkId);
                // An ID with no matching link, or any ID while no data model is loaded, is shown
                // as text like "Ch 42" so the number stays visible.
                return link != null ? link.Name : string.Format("Ch {0}", signal.DstLinkId);
            }
            set
            {
                // Null, empty or the (none) entry clears the target.
                if (string.IsNullOrEmpty(value) || value == NoChannel)
                {
                    signal.DstLinkId = 0;
                }
                else
                {
                    // When several links share a name, the first one in AllDataLinks enumeration
                    // order wins.
                    DataLinkModel match = applicationModel.DeviceDataModel?.AllDataLinks.Values
                        .FirstOrDefault(l => l.ViewInTree && string.Equals(l.Name, value, StringComparison.InvariantCultureIgnoreCase));
                    // An unmatched name, such as "Ch 42" text or any name while no data model is
                    // loaded, leaves the old ID in place, yet Changed still fires.
                    if (match != null) signal.DstLinkId = match.Id;
                }
                OnChanged();
            }
        }

        internal List<string> GetChannelNames()
        {
            // (none) comes first, followed by the names sorted ignoring case; duplicate names are
            // kept.
            var names = new List<string> { NoChannel };
            DeviceDataModel dataModel = applicationModel.DeviceDataModel;
            if (dataModel != null)
                names.AddRange(dataModel.AllDataLinks.Values
                    .Where(l => l.ViewInTree)
                    .OrderBy(l => l.Name, StringComparer.InvariantCultureIgnoreCase)
                    .Select(l => l.Name));
            return names;
        }
    }

    /// <summary>Exclusive dropdown whose values come from the edited adapter's channel names.</summary>
    internal sealed class ChannelNameConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive standard values make the grid offer a pick-only dropdown instead of free
            // text.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The grid passes the edited object as context.Instance. A null context, or any object
            // other than this adapter, yields an empty list.
            var adapter = context?.Instance as RxSignalPropertyAdapter;
            return new StandardValuesCollection((ICollection)(adapter?.GetChannelNames() ?? new List<string>()));
        }
    }
}
