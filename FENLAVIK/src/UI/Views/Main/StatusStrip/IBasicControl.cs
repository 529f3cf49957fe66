/*
 * Status strip control contract for size and colors. It exposes starting and current colors
 * separately, so a caller can compare them or restore the starting colors.
 */
using System.Drawing;

namespace FENLAVIK.UI.Views.Main.StatusStrip
{
    /// <summary>
    /// Basic view object that controls other view components.
    /// </summary>
    public interface IBasicControl
    {
        Color InitialBackColor { get; }
        Color InitialForeColor { get; }
        Color ForeColor { get; }
        Color BackColor { get; }

        void SetSize(Size size);

        void SetSize(int width, int height);

        void SetWidth(int width);

        void SetHeight(int height);

        void SetForeColor(Color color);

        void SetBackColor(Color color);
    }
}
