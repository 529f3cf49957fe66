/*
 * Builds an editable row per enabled signal of the message from the callback and shows the 8-byte
 * frame those values would produce. RebuildRows creates each row's controls; Recalculate turns
 * typed values into raw integers, clamps them to each signal's range and packs them into the
 * frame. A 400 ms timer rebuilds the rows whenever the callback returns a different message
 * object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Models.Data.CustomCan;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
	/// <summary>
	/// Preview what the currently open (unsaved) Tx message would transmit for
	/// the values you type.
	/// </summary>
	internal sealed class TxTestFrameForm : Form
	{
		private readonly CustomCanEditSession session;
		private readonly Func<CustomCanTxMessage> getMessage;
		private readonly Panel rowsPanel;
		private readonly Label lblFrame;
		private readonly Timer followTimer;
		private CustomCanTxMessage lastMessage;

		/// <summary>
		/// Index i here, in rawLabels and in boundSignals refers to the same signal; RebuildRows
		/// clears and refills them together.
		/// </summary>
		private readonly List<TextBox> valueBoxes = new List<TextBox>();
		private readonly List<Label> rawLabels = new List<Label>();
		private CustomCanTxSignal[] boundSignals = new CustomCanTxSignal[0];

		public TxTestFrameForm(CustomCanEditSession session, Func<CustomCanTxMessage> getMessage)
		{
			this.session = session;
			this.getMessage = getMessage;

			Text = "Test Frame — Transmit Preview";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(460, 330);

			rowsPanel = new Panel { Location = new Point(12, 12), Size = new Size(436, 268), AutoScroll = true };
			lblFrame = new Label { Location = new Point(12, 292), Size = new Size(436, 24), Font = new Font(FontFamily.GenericMonospace, 10f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };

			Controls.Add(rowsPanel);
			Controls.Add(lblFrame);

			// Follow whatever message is currently selected/being edited.
			followTimer = new Timer { Interval = 400 };
			followTimer.Tick += delegate
			{
				if (!ReferenceEquals(getMessage(), lastMessage))
				{
					RebuildRows();
				}
			};
			followTimer.Start();
			FormClosed += delegate { followTimer.Stop(); followTimer.Dispose(); };

			RebuildRows();
		}

		private void RebuildRows()
		{
			CustomCanTxMessage msg = getMessage();
			lastMessage = msg;
			rowsPanel.Controls.Clear();
			valueBoxes.Clear();
			rawLabels.Clear();

			if (msg == null)
			{
				rowsPanel.Controls.Add(new Label { Text = "No message selected.", Location = new Point(4, 8), Size = new Size(300, 15) });
				// Reset before Recalculate so its loop does not index the just-cleared box and
				// label lists.
				boundSignals = new CustomCanTxSignal[0];
				Recalculate();
				return;
			}

			boundSignals = msg.Signals.Where(x => x.Enabled).ToArray();
			int y = 8;
			foreach (CustomCanTxSignal s in boundSignals)
			{
				string srcName = s.SrcLinkId != 0
					? (session.ApplicationModel.DeviceDataModel?.GetDataLink(s.SrcLinkId)?.Name ?? $"Ch {s.SrcLinkId}")
					: "Const";

				rowsPanel.Controls.Add(new Label { Text = $"{srcName}  ({s.StartBit}+{s.BitLength}):", Location = new Point(4, y + 3), Size = new Size(190, 15) });

				// Rows start from the linked channel's current value, 0 when it cannot be found,
				// or the constant for unlinked signals.
				float v = s.SrcLinkId != 0
					? (session.ApplicationModel.DeviceDataModel?.GetDataLink(s.SrcLinkId)?.Value ?? 0f)
					: s.ConstValue;

				TextBox box = new TextBox { Location = new Point(200, y), Size = new Size(90, 23), Text = v.ToString(CultureInfo.InvariantCulture) };
				// Attached after Text is set in the initializer, so building rows does not run
				// Recalculate while the lists are partly filled.
				box.TextChanged += delegate { Recalculate(); };
				valueBoxes.Add(box);
				rowsPanel.Controls.Add(box);

				Label rawLbl = new Label { Location = new Point(300, y + 3), Size = new Size(120, 15), Font = new Font("Segoe UI", 9f, FontStyle.Italic) };
				rawLabels.Add(rawLbl);
				rowsPanel.Controls.Add(rawLbl);

				y += 30;
			}

			if (boundSignals.Length == 0)
			{
				rowsPanel.Controls.Add(new Label { Text = "This message has no signals.", Location = new Point(4, 8), Size = new Size(300, 15) });
			}

			Recalculate();
		}

		private void Recalculate()
		{
			// A fresh zeroed frame each time; rows that fail to parse contribute nothing and their
			// bits stay 0.
			byte[] frame = new byte[8];
			for (int i = 0; i < boundSignals.Length; i++)
			{
				CustomCanTxSignal s = boundSignals[i];
				float v;
				// A Mult of 0 is rejected too, since the division below would be undefined.
				if (!float.TryParse(valueBoxes[i].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) || s.Mult == 0f)
				{
					rawLabels[i].Text = "invalid";
					rawLabels[i].ForeColor = Color.Red;
					continue;
				}

				// Inverse of the receive scaling, e.g. 25 with Offset -40 and Mult 0.5 gives (25 +
				// 40) / 0.5 = 130; Math.Round sends halves to even, so 2.5 becomes 2.
				double raw = Math.Round((v - s.Offset) / s.Mult);
				// Signed range is -2^(n-1) to 2^(n-1)-1, unsigned 0 to 2^n-1, e.g. -128..127 or
				// 0..255 for 8 bits.
				double min = s.Signed ? -Math.Pow(2, s.BitLength - 1) : 0;
				double max = s.Signed ? Math.Pow(2, s.BitLength - 1) - 1 : Math.Pow(2, s.BitLength) - 1;
				bool clamped = raw < min || raw > max;

				raw = Math.Max(min, Math.Min(max, raw));
				ulong mask = s.BitLength >= 64 ? ulong.MaxValue : (1UL << s.BitLength) - 1UL;
				// Going through long keeps negatives in two's complement before masking, e.g. -1
				// in an 8-bit field becomes 0xFF.
				ulong rawBits = (ulong)(long)raw & mask;

				CanBits.Pack(frame, s.StartBit, s.BitLength, s.BigEndian, rawBits);

				rawLabels[i].Text = "0x" + rawBits.ToString("X") + (clamped ? " (clamped)" : "");
				rawLabels[i].ForeColor = clamped ? Color.DarkOrange : SystemColors.ControlText;
			}

			lblFrame.Text = "Frame: " + TestFrameParsing.FormatFrame(frame);
		}
	}
}
