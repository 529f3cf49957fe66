using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Model.Main.StatusStrip;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    /// <summary>
    /// Overlay in the corner of the main window listing the warning notifications, newest first.
    /// A header shows the count and opens or closes the list; an event whose severity reaches the
    /// auto-open preference opens it. The center hides itself while it is disabled or empty.
    /// </summary>
    public class WarningNotificationCenter : UserControl
    {
        private const int HeaderHeight = 26;
        private const int RowHeight = 38;

        private readonly WarningNotificationModel model;
        private readonly Panel header = new Panel { Dock = DockStyle.Top, Height = HeaderHeight, BackColor = Theme.SurfaceHeader, Cursor = Cursors.Hand };
        private readonly Label titleLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0) };
        private readonly Button clearButton = new Button { Dock = DockStyle.Right, Width = 56, Text = "Clear", TabStop = false };
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = RowHeight, BorderStyle = BorderStyle.None, IntegralHeight = false };
        private readonly Font rowFont = Theme.UiFont(8f, FontStyle.Regular);
        private readonly Font rowBoldFont = Theme.UiBoldFont(8f);
        private bool expanded;
        private int maxPanelHeight = 400;

        /// <summary>
        /// The open list never makes the center taller than this.
        /// </summary>
        public int MaxPanelHeight
        {
            get { return maxPanelHeight; }
            set
            {
                maxPanelHeight = value;
                UpdateLayout();
            }
        }

        public WarningNotificationCenter(WarningNotificationModel model)
        {
            this.model = model;
            Width = 340;
            BackColor = Theme.BorderStrong;
            Padding = new Padding(1);
            titleLabel.ForeColor = Theme.TextPrimary;
            titleLabel.Font = Theme.UiBoldFont(8.25f);
            ThemeApplicator.ApplyButton(clearButton, false);
            list.BackColor = Theme.Surface;
            list.ForeColor = Theme.TextPrimary;

            header.Controls.Add(titleLabel);
            header.Controls.Add(clearButton);
            Controls.Add(list);
            Controls.Add(header);

            titleLabel.Click += (sender, e) => SetExpanded(!expanded);
            header.Click += (sender, e) => SetExpanded(!expanded);
            clearButton.Click += (sender, e) => this.model.ClearAll();
            list.DrawItem += List_DrawItem;

            this.model.NotificationAdded += Model_NotificationAdded;
            this.model.NotificationRemoved += Model_NotificationRemoved;
            this.model.NotificationsCleared += Model_NotificationsChanged;
            Reload();
        }

        /// <summary>
        /// Reads WarningCenterPreferences again: a disabled center is hidden.
        /// </summary>
        public void ApplyPreferences()
        {
            this.InvokeIfRequired(UpdateLayout);
        }

        private void Model_NotificationAdded(object sender, WarningNotificationEvent e)
        {
            // The model reports from timer and comms threads.
            RunOnUiThread(() =>
            {
                if (e.Active && WarningCenterPreferences.ShouldAutoOpen(e.Severity)) expanded = true;
                Reload();
            });
        }

        private void Model_NotificationRemoved(object sender, WarningNotificationEvent e)
        {
            RunOnUiThread(Reload);
        }

        private void Model_NotificationsChanged(object sender, EventArgs e)
        {
            RunOnUiThread(Reload);
        }

        /// <summary>
        /// Queued to the window's UI thread. An event that comes before the window exists, or
        /// while the center closes, is dropped; the next one reloads the whole list.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            if (IsDisposed || Disposing) return;
            try
            {
                this.InvokeAsync(action);
            }
            catch (InvalidOperationException) when (IsDisposed || Disposing || !IsHandleCreated)
            {
            }
        }

        private void SetExpanded(bool value)
        {
            expanded = value;
            UpdateLayout();
        }

        private void Reload()
        {
            WarningNotificationEvent[] notifications = model.Notifications;
            list.BeginUpdate();
            list.Items.Clear();
            list.Items.AddRange(notifications);
            list.EndUpdate();
            if (notifications.Length == 0) expanded = false;
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            int count = list.Items.Count;
            titleLabel.Text = (expanded ? "▾ " : "▸ ") + "Warnings (" + count + ")";
            Visible = WarningCenterPreferences.Enabled && count > 0;
            int listHeight = expanded ? Math.Min(count * RowHeight, Math.Max(0, maxPanelHeight - HeaderHeight - Padding.Vertical)) : 0;
            Height = HeaderHeight + listHeight + Padding.Vertical;
            if (Visible) BringToFront();
        }

        private void List_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || !(list.Items[e.Index] is WarningNotificationEvent item)) return;

            Rectangle bounds = e.Bounds;
            using (SolidBrush back = new SolidBrush(e.Index % 2 == 0 ? Theme.Surface : Theme.SurfaceRaised))
            using (SolidBrush accent = new SolidBrush(SeverityColor(item.Severity)))
            using (Pen divider = new Pen(Theme.BorderSubtle))
            {
                e.Graphics.FillRectangle(back, bounds);
                e.Graphics.FillRectangle(accent, bounds.X, bounds.Y, 4, bounds.Height);
                e.Graphics.DrawLine(divider, bounds.X, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
            }

            // Cleared events are shown in muted text; the active ones in full.
            Color textColor = item.Active ? Theme.TextPrimary : Theme.TextMuted;
            Rectangle top = new Rectangle(bounds.X + 10, bounds.Y + 2, bounds.Width - 14, RowHeight / 2 - 2);
            Rectangle bottom = new Rectangle(top.X, top.Bottom, top.Width, top.Height);
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            TextRenderer.DrawText(e.Graphics, item.SourceCode + "  " + item.Message, rowBoldFont, top, textColor, flags | TextFormatFlags.Left);
            TextRenderer.DrawText(e.Graphics, item.Timestamp.ToString("HH:mm:ss"), rowFont, bottom, Theme.TextMuted, flags | TextFormatFlags.Left);
            TextRenderer.DrawText(e.Graphics, item.ValueText, rowFont, bottom, textColor, flags | TextFormatFlags.Right);
        }

        private static Color SeverityColor(WarningNotificationSeverity severity)
        {
            switch (severity)
            {
                case WarningNotificationSeverity.Alarm:
                    return Theme.StatusCritical;
                case WarningNotificationSeverity.Warning:
                    return Theme.StatusWarning;
                case WarningNotificationSeverity.Ok:
                    return Theme.StatusOk;
                default:
                    return Theme.StatusInactive;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                model.NotificationAdded -= Model_NotificationAdded;
                model.NotificationRemoved -= Model_NotificationRemoved;
                model.NotificationsCleared -= Model_NotificationsChanged;
                rowFont.Dispose();
                rowBoldFont.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
