/*
 * Builds the main window's status strip: a hosted connection-info control followed by fixed labels
 * for transmit, receive, AutoTune, logging, calibration file, power cycle and playback mode, each
 * exposed through an ILabelControlView property. Callers then add, remove or create items at
 * runtime, and every public mutator marshals onto the UI thread with a synchronous Invoke when
 * called from another thread. Warning items form a separate block whose position is pinned the
 * first time one is added or cleared, so warnings stay together ahead of items appended later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENLAVIK.Properties;
using FENLAVIK.UI.Views.Main.StatusStrip;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{

    /// <summary>
    /// Each ILabelControlView property is the CustomLabel of a ToolStripLabelControl created in the
    /// constructor, so callers update the labels without touching the strip's Items collection.
    /// </summary>
    public class MEStatusStrip : System.Windows.Forms.StatusStrip, IMEStatusStripView
    {
        /// <summary>
        /// Absolute index in Items where the warning block starts; null until the first
        /// AddWarningItem or ClearWarningItemsInternal, and never recomputed afterwards.
        /// </summary>
        private int? warningInsertIndex;

        public IConnectionInfoView ConnectionInfoView { get; private set; }

        public ILabelControlView Rx { get; private set; }
        public ILabelControlView Tx { get; private set; }
        public ILabelControlView PowerCycle { get; private set; }
        public ILabelControlView PlaybackMode { get; private set; }
        public ILabelControlView CalibrationFile { get; private set; }
        public ILabelControlView Autotune { get; private set; }
        public ILabelControlView Logging { get; private set; }

        /// <summary>
        /// Warning items currently on the strip, in insertion order; its count is the offset from
        /// warningInsertIndex for the next warning.
        /// </summary>
        private readonly List<ToolStripItem> warningItems = new List<ToolStripItem>();

        public MEStatusStrip()
        {
            SizingGrip = false;
            Padding = new Padding(Padding.Left, Padding.Top, Padding.Left, Padding.Bottom);
            LayoutStyle = ToolStripLayoutStyle.Flow;
            BackColor = Theme.StatusStripGeneralBack;
            ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8.25f, System.Drawing.FontStyle.Regular);
            Padding = new Padding(4, 2, 4, 2);

            // Items are added in display order: connection info first, then Tx before Rx, even
            // though the Rx property is declared first.
            ToolStripConnectionInfo toolStripConnectionInfo = new ToolStripConnectionInfo();
            ConnectionInfoView = toolStripConnectionInfo.ECUConnectionInfo;
            Items.Add(toolStripConnectionInfo);

            ToolStripLabelControl tslTx = new ToolStripLabelControl();
            Tx = tslTx.CustomLabel;
            Tx.SetBackColor(Theme.StatusInactive);
            Tx.SetImage(Properties.Resources.arrowupred24);
            Tx.AdjustWidthToImageSize();
            Items.Add(tslTx);

            ToolStripLabelControl tslRx = new ToolStripLabelControl();
            Rx = tslRx.CustomLabel;
            Rx.SetBackColor(Theme.StatusInactive);
            Rx.SetImage(Properties.Resources.arrowdownred24);
            Rx.AdjustWidthToImageSize();
            Items.Add(tslRx);

            ToolStripLabelControl tslAutoTune = new ToolStripLabelControl();
            Autotune = tslAutoTune.CustomLabel;
            Autotune.SetText("AutoTune");
            Autotune.AdjustWidthToTextSize();
            Items.Add(tslAutoTune);

            ToolStripLabelControl tslLogging = new ToolStripLabelControl();
            Logging = tslLogging.CustomLabel;
            Logging.SetText("Logging");
            Logging.AdjustWidthToTextSize();
            Items.Add(tslLogging);

            ToolStripLabelControl tslCalibrationFile = new ToolStripLabelControl();
            CalibrationFile = tslCalibrationFile.CustomLabel;
            CalibrationFile.SetText("-");
            // A fixed width, unlike the text-sized labels, so a changing calibration file name
            // does not shift the labels after it.
            CalibrationFile.SetWidth(250);
            Items.Add(tslCalibrationFile);

            ToolStripLabelControl tslPowerCycle = new ToolStripLabelControl();
            PowerCycle = tslPowerCycle.CustomLabel;
            PowerCycle.SetText("Power Cycle");
            PowerCycle.AdjustWidthToTextSize();
            Items.Add(tslPowerCycle);

            ToolStripLabelControl tslPlaybackMode = new ToolStripLabelControl();
            PlaybackMode = tslPlaybackMode.CustomLabel;
            PlaybackMode.SetText("Playback Mode");
            PlaybackMode.AdjustWidthToTextSize();
            Items.Add(tslPlaybackMode);
        }

        /// <summary>
        /// Mono keeps the placement a stack layout at the default size gave the items (all
        /// overflow, hidden) when the strip is docked, and its flow layout never resets it. A stack
        /// pass at the real size does.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Stack first, then Flow: the stack pass fixes the item placement at the real size,
            // and switching back leaves the Flow style set in the constructor in effect.
            LayoutStyle = ToolStripLayoutStyle.StackWithOverflow;
            LayoutStyle = ToolStripLayoutStyle.Flow;
        }

        public void CreateSeparator()
        {
            ToolStripSeparator separator = null;
            if (InvokeRequired)
            {
                // Invoke blocks until the delegate has run on the UI thread.
                Invoke((MethodInvoker)(() =>
                {
                    separator = new ToolStripSeparator();
                    Items.Add(separator);
                }));
            }
            else
            {
                separator = new ToolStripSeparator();
                Items.Add(separator);
            }
        }

        /// <summary>
        /// The captured local is assigned inside the delegate; because Invoke is synchronous, label
        /// is set by the time CustomLabel is read on return.
        /// </summary>
        public ILabelControlView CreateLabel()
        {
            ToolStripLabelControl label = null;
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() =>
                {
                    label = new ToolStripLabelControl();
                    Items.Add(label);
                }));
            }
            else
            {
                label = new ToolStripLabelControl();
                Items.Add(label);
            }
            return label.CustomLabel;
        }

        /// <summary>
        /// Sets the text and sizes the label to it before appending, so the width is right when the
        /// item first lays out.
        /// </summary>
        public ILabelControlView CreateLabel(string text, string tooltip)
        {
            ToolStripLabelControl label = null;
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() =>
                {
                    label = new ToolStripLabelControl();
                    label.CustomLabel.SetText(text);
                    label.CustomLabel.AdjustWidthToTextSize();
                    Items.Add(label);
                }));
            }
            else
            {
                label = new ToolStripLabelControl();
                label.CustomLabel.SetText(text);
                label.CustomLabel.AdjustWidthToTextSize();
                Items.Add(label);
            }
            return label.CustomLabel;
        }

        /// <summary>
        /// Removes and disposes every warning item, so label views returned by CreateWarningLabel
        /// must not be used after this call.
        /// </summary>
        public void ClearWarningItems()
        {
            if (InvokeRequired)
                Invoke((MethodInvoker)ClearWarningItemsInternal);
            else
                ClearWarningItemsInternal();
        }

        public void CreateWarningSeparator()
        {
            if (InvokeRequired)
                Invoke((MethodInvoker)(() => AddWarningItem(new ToolStripSeparator())));
            else
                AddWarningItem(new ToolStripSeparator());
        }

        /// <summary>
        /// Unlike CreateLabel, this inserts into the warning block instead of appending, and the
        /// returned view is disposed by the next ClearWarningItems.
        /// </summary>
        public ILabelControlView CreateWarningLabel(string text, string tooltip)
        {
            ToolStripLabelControl label = null;
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() =>
                {
                    label = CreateLabelControl(text, tooltip);
                    AddWarningItem(label);
                }));
            }
            else
            {
                label = CreateLabelControl(text, tooltip);
                AddWarningItem(label);
            }
            return label.CustomLabel;
        }

        /// <summary>
        /// Shared by the warning path; it must run on the UI thread because it creates a control.
        /// </summary>
        private ToolStripLabelControl CreateLabelControl(string text, string tooltip)
        {
            var label = new ToolStripLabelControl();
            label.CustomLabel.SetText(text);
            label.CustomLabel.SetToolTip(tooltip);
            label.CustomLabel.AdjustWidthToTextSize();
            return label;
        }

        /// <summary>
        /// Inserting at start plus count keeps warnings contiguous and in order. Example: with the
        /// eight constructor items, the first warning pins the index at 8 and goes to 8; if AddItem
        /// then appends at 9, the next warning goes to min(8+1, 10) = 9, ahead of that item.
        /// </summary>
        private void AddWarningItem(ToolStripItem item)
        {
            // Lock in the insert point on first call — everything after stays put
            if (!warningInsertIndex.HasValue)
                warningInsertIndex = Items.Count;

            // Math.Min clamps the position when items have been removed since the index was
            // pinned, so Insert never gets an index past the end.
            int insertAt = Math.Min(warningInsertIndex.Value + warningItems.Count, Items.Count);
            Items.Insert(insertAt, item);
            warningItems.Add(item);
        }

        /// <summary>
        /// Pinning the index here means warnings added after a clear still appear at one fixed
        /// place, even if other items are appended in between.
        /// </summary>
        private void ClearWarningItemsInternal()
        {
            // Make sure insert index exists before we remove everything
            if (!warningInsertIndex.HasValue)
                warningInsertIndex = Items.Count;

            // Iterates a snapshot so the loop does not depend on warningItems while items are
            // removed and disposed.
            foreach (var item in warningItems.ToArray())
            {
                Items.Remove(item);
                item.Dispose();
            }

            warningItems.Clear();
        }
        /// <summary>
        /// Removal here does not dispose the item, so the caller keeps ownership and may add it
        /// again.
        /// </summary>
        public void RemoveItem(ToolStripItem item)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => Items.Remove(item)));
            }
            else
            {
                Items.Remove(item);
            }
        }

        public void RemoveItems(ToolStripItem[] items)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() =>
                {
                    foreach (var item in items)
                        Items.Remove(item);
                }));
            }
            else
            {
                foreach (var item in items)
                    Items.Remove(item);
            }
        }

        /// <summary>
        /// Appends at the end, so the item lands after the warning block whenever that block has
        /// already been pinned.
        /// </summary>
        public void AddItem(ToolStripItem item)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => Items.Add(item)));
            }
            else
            {
                Items.Add(item);
            }
        }

        /// <summary>
        /// AddRange keeps the array's order and adds all items in one call on the UI thread.
        /// </summary>
        public void AddItems(ToolStripItem[] items)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => Items.AddRange(items)));
            }
            else
            {
                Items.AddRange(items);
            }
        }
    }

    /// <summary>
    /// The designer attribute makes this host item selectable in both ToolStrip and StatusStrip
    /// designers.
    /// </summary>
    [System.Windows.Forms.Design.ToolStripItemDesignerAvailability(System.Windows.Forms.Design.ToolStripItemDesignerAvailability.ToolStrip | System.Windows.Forms.Design.ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripConnectionInfo : ToolStripControlHostExtended
    {
        public ToolStripConnectionInfo() : base(new ConnectionInfo()) { }

        public ConnectionInfo ECUConnectionInfo
        {
            // The as cast returns null if the hosted control has been replaced by anything other
            // than a ConnectionInfo.
            get { return this.Control as ConnectionInfo; }
        }
    }
}
