/*
 * Turns off WinForms automatic scaling on a control, and optionally on every control beneath it,
 * so layouts keep their designed pixel sizes. It then writes one verbose log line with the
 * surface's scaling dimensions, font and size. A null control is ignored.
 */
using System.Windows.Forms;
using FENLAVIK.Util.Log;

namespace FENLAVIK.UI
{
    internal static class PixelLayoutScaling
    {
        private static readonly ILogger Logger = LogRepository.Instance["UI"];

        public static void Apply(Control control, string surfaceName, bool recursive = false)
        {
            if (control == null)
                return;

            ApplyAutoScaleMode(control, recursive);
            LogSurface(control, surfaceName);
        }

        private static void ApplyAutoScaleMode(Control control, bool recursive)
        {
            // Only ContainerControl exposes AutoScaleMode; other controls are skipped, but their
            // children are still visited when recursing.
            if (control is ContainerControl container)
            {
                container.AutoScaleMode = AutoScaleMode.None;
            }

            if (!recursive)
                return;

            foreach (Control child in control.Controls)
            {
                // Children always recurse with true, so a single recursive call reaches every
                // descendant.
                ApplyAutoScaleMode(child, true);
            }
        }

        private static void LogSurface(Control control, string surfaceName)
        {
            // A control that is not a ContainerControl is not logged, because the scale dimensions
            // read below exist only there.
            if (!(control is ContainerControl container))
                return;

            System.Drawing.Size size = control.Size;
            System.Drawing.Font font = control.Font;

            Logger.LogVerbose("{0}:{1}: [Surface = {2}] [AutoScaleMode = {3}] [AutoScaleDimensions = {4}] [CurrentAutoScaleDimensions = {5}] [Font = {6}, {7}pt] [Size = {8}x{9}]",
                nameof(PixelLayoutScaling), nameof(Apply), surfaceName, container.AutoScaleMode, container.AutoScaleDimensions,
                container.CurrentAutoScaleDimensions, font?.Name ?? string.Empty, font?.SizeInPoints ?? 0, size.Width, size.Height);
        }
    }
}
