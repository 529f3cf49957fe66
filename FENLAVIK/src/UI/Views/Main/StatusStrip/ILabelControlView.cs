/*
 * Status strip label. It sets text, image and tooltip, can fit its width to its text or image, and
 * raises click and hover events.
 */
using System;
using System.Drawing;

namespace FENLAVIK.UI.Views.Main.StatusStrip
{
    public interface ILabelControlView: IBasicControl
    {
        void AdjustWidthToImageSize();

        void AdjustWidthToTextSize();

        void SetToolTip(string tooltip);

        void SetText(string text);

		void SetImage(Bitmap image);



		event EventHandler Disposed;
        event EventHandler Click;
        event EventHandler MouseEnter;
        event EventHandler MouseLeave;
    }
}
