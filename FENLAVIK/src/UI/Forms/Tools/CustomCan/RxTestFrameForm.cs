/*
 * Previews how the message returned by the callback would decode a frame typed as hex bytes.
 * Recalculate parses the text, evaluates the optional mux selector and lists one row per enabled
 * signal. It runs on every text change and whenever a 400 ms timer sees the callback return a
 * different message object than lastMessage.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Models.Data.CustomCan;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
	/// <summary>
	/// Preview what the currently open (unsaved) Rx message would decode from a
	/// hand-entered 8-byte frame.
	/// </summary>
	internal sealed class RxTestFrameForm : Form
	{
		private readonly CustomCanEditSession session;
		/// <summary>
		/// Called on every refresh rather than cached, so it may yield a different message, or
		/// null, over the form's life.
		/// </summary>
		private readonly Func<CustomCanRxMessage> getMessage;
		private readonly TextBox txtBytes;
		private readonly Label lblMux;
		private readonly ListView list;
		private readonly Timer followTimer;
		private CustomCanRxMessage lastMessage;

		public RxTestFrameForm(CustomCanEditSession session, Func<CustomCanRxMessage> getMessage)
		{
			this.session = session;
			this.getMessage = getMessage;

			Text = "Test Frame — Decode Preview";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(460, 330);

			Label l1 = new Label { Text = "Frame bytes (hex):", Location = new Point(12, 15), Size = new Size(110, 15) };
			txtBytes = new TextBox { Location = new Point(128, 12), Size = new Size(320, 23), Text = "00 00 00 00 00 00 00 00", Font = new Font(FontFamily.GenericMonospace, 9f) };
			// Every keystroke re-decodes; unparsable partial input only shows the error text until
			// the bytes parse.
			txtBytes.TextChanged += delegate { Recalculate(); };
			lblMux = new Label { Location = new Point(12, 42), Size = new Size(436, 15) };
			list = new ListView { Location = new Point(12, 62), Size = new Size(436, 256), View = System.Windows.Forms.View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
			list.Columns.Add("Write to Channel", 170);
			list.Columns.Add("Bits", 70);
			list.Columns.Add("Raw", 90);
			list.Columns.Add("Value", 96);

			Controls.Add(l1);
			Controls.Add(txtBytes);
			Controls.Add(lblMux);
			Controls.Add(list);

			// Follow whatever message is currently selected/being edited.
			followTimer = new Timer { Interval = 400 };
			followTimer.Tick += delegate
			{
				// Compares object identity only, so edits made to the same message object do not
				// trigger this refresh.
				if (!ReferenceEquals(getMessage(), lastMessage))
				{
					Recalculate();
				}
			};
			followTimer.Start();
			FormClosed += delegate { followTimer.Stop(); followTimer.Dispose(); };

			Recalculate();
		}

		private void Recalculate()
		{
			CustomCanRxMessage msg = getMessage();
			// Recorded before the early returns so the timer does not refire for a null or
			// unparsable state already shown.
			lastMessage = msg;
			list.BeginUpdate();
			list.Items.Clear();

			if (msg == null)
			{
				lblMux.Text = "No message selected.";
				list.EndUpdate();
				return;
			}

			byte[] frame;
			if (!TestFrameParsing.TryParseFrame(txtBytes.Text, out frame))
			{
				lblMux.Text = "Invalid frame bytes — enter up to 8 hex bytes.";
				list.EndUpdate();
				return;
			}

			if (msg.MuxEnabled)
			{
				ulong sel = CanBits.Extract(frame, msg.MuxStartBit, msg.MuxBitLength, msg.BigEndian);
				lblMux.Text = sel == msg.MuxMatch
					? $"Mux selector = {sel} — matches this frame, signals decode:"
					: $"Mux selector = {sel} — this frame expects {msg.MuxMatch}, so it would IGNORE this message:";
			}
			else
			{
				lblMux.Text = ""; // unmuxed message: no mux line to show
			}

			// Signals are listed even when the mux selector does not match, so each one's reading
			// stays visible.
			foreach (CustomCanRxSignal s in msg.Signals.Where(x => x.Enabled))
			{
				ulong raw = CanBits.Extract(frame, s.StartBit, s.BitLength, msg.BigEndian);
				string value;
				switch (s.Format)
				{
					case CustomCanSignalFormat.Bool:
						value = raw != 0UL ? "1 (true)" : "0 (false)";
						break;
					case CustomCanSignalFormat.Float32:
						float f = CanBits.ToFloat32(raw);
						value = (f * s.Mult + s.Offset).ToString("G6");
						break;
					case CustomCanSignalFormat.Signed:
						value = (CanBits.SignExtend(raw, s.BitLength) * s.Mult + s.Offset).ToString("G6");
						break;
					default:
						// Unsigned scaling is raw * Mult + Offset, e.g. raw 0x64 (100) with Mult
						// 0.1 and Offset -40 gives -30.
						value = ((float)raw * s.Mult + s.Offset).ToString("G6");
						break;
				}

				string dstName;
				// An id of 0 means no destination; otherwise a missing data model or link falls
				// back to showing "Ch N".
				if (s.DstLinkId != 0)
				{
					dstName = session.ApplicationModel.DeviceDataModel?.GetDataLink(s.DstLinkId)?.Name ?? $"Ch {s.DstLinkId}";
				}
				else
				{
					dstName = "(no channel)";
				}

				ListViewItem item = new ListViewItem(dstName);
				// Shown as start+length, e.g. "8+16" for a 16-bit signal starting at bit 8.
				item.SubItems.Add(s.StartBit + "+" + s.BitLength);
				item.SubItems.Add("0x" + raw.ToString("X"));
				item.SubItems.Add(value);
				list.Items.Add(item);
			}

			list.EndUpdate();
		}
	}
}
