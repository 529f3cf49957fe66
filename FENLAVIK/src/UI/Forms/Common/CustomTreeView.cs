/*
 * Extends the tree view with double-buffered painting and two message interceptions. When
 * UseManagedMouseWheelScrolling is set, wheel messages raise ManagedMouseWheel instead of
 * scrolling. When CheckBoxes is on, a left double-click on a state image is rewritten before the
 * base handler sees it.
 */
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Common
{
	public class CustomTreeView : TreeView
	{
		private const int WM_MOUSEWHEEL = 522;

		public bool UseManagedMouseWheelScrolling { get; set; }

		public event MouseEventHandler ManagedMouseWheel;

		public CustomTreeView()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_MOUSEWHEEL && UseManagedMouseWheelScrolling)
			{
				// Extract lParam (short)
				long wParam = m.WParam.ToInt64();
				long lParam = m.LParam.ToInt64();
				// The high word of wParam is the signed wheel delta, so wParam 0xFF880000 gives
				// 0xFF88, which is -120 after the short cast.
				int wPoints = (short)((wParam >> 16) & 0xffff);
				int xPos = (short)(lParam & 0xffff);
				int yPos = (short)((lParam >> 16) & 0xffff);

				// Trigger the event
				var p = PointToClient(new System.Drawing.Point(xPos, yPos));
				ManagedMouseWheel?.Invoke(this, new MouseEventArgs(Control.MouseButtons, 0, p.X, p.Y, wPoints));
				// Returning here skips base.WndProc, so the native control does not scroll.
				return;
			}
			else if (m.Msg == 0x0203/*WM_LBUTTONDBLCLK*/ && CheckBoxes)
			{
				var pos = this.PointToClient(Cursor.Position);
				if (this.HitTest(pos).Location == TreeViewHitTestLocations.StateImage)
				{
					// a double click on the checkbox is handled as a single click
					m.Msg = 0x0201/*WM_LBUTTONDOWN*/;
				}
			}
			base.WndProc(ref m);
		}
	}
}
