/*
 * Sets a form's title-bar icon from one icon that is loaded on first use. It tries the running
 * executable's associated icon first, then the first logo.ico that exists among three fixed paths.
 * The result is kept in a static field, so loading happens once per process; if both sources gave
 * null, each later call tries again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Logging.LogReview
{
    internal static class LogReviewFormIcons
    {
        private static Icon cachedIcon;

        public static void Apply(Form form)
        {
            if (form == null)
            {
                return;
            }

            Icon icon = GetIcon();
            if (icon != null)
            {
                // Each form gets its own clone rather than the shared cached instance.
                form.Icon = (Icon)icon.Clone();
                form.ShowIcon = true;
            }
        }

        private static Icon GetIcon()
        {
            if (cachedIcon != null)
            {
                return cachedIcon;
            }

            cachedIcon = TryLoadExecutableIcon() ?? TryLoadLogoFile();
            return cachedIcon;
        }

        private static Icon TryLoadExecutableIcon()
        {
            try
            {
                string path = Application.ExecutablePath;
                return string.IsNullOrWhiteSpace(path) ? null : Icon.ExtractAssociatedIcon(path);
            }
            catch
            {
                return null;
            }
        }

        private static Icon TryLoadLogoFile()
        {
            foreach (string candidate in LogoCandidates())
            {
                // An unreadable or invalid file is skipped by the empty catch, and the next
                // candidate is tried.
                try
                {
                    if (File.Exists(candidate))
                    {
                        return new Icon(candidate);
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        private static string[] LogoCandidates()
        {
            // A null path becomes empty, so Path.Combine gives a bare relative "logo.ico",
            // resolved against the current directory.
            string startupPath = Application.StartupPath ?? string.Empty;
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory ?? string.Empty;
            return new[]
            {
                Path.Combine(startupPath, "logo.ico"),
                Path.Combine(baseDirectory, "logo.ico"),
                Path.Combine(baseDirectory, "Configs", "icons", "logo.ico")
            };
        }
    }
}
