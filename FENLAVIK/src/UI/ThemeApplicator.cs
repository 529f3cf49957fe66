/*
 * Applies colors and fonts from Theme to WinForms controls. ApplyShell styles the main window, its
 * tab menu, split panes and optional status strip, while the other public methods style single
 * controls. ApplyControlTree walks a hierarchy and sends each descendant to the matching styler.
 * Tool strips get a private renderer whose color table flattens every gradient to one theme color
 * and whose border is a single bottom line.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI
{
    internal static class ThemeApplicator
    {
        /// <summary>
        /// statusStrip may be null and is then left alone; the other arguments must be non-null.
        /// Each call installs new renderer instances.
        /// </summary>
        public static void ApplyShell(Form form, MenuStrip tabs, SplitContainer splitContainer, Control mainPanel, StatusStrip statusStrip)
        {
            form.BackColor = Theme.Canvas;
            form.ForeColor = Theme.TextPrimary;
            form.Font = Theme.UiFont(8.75f, FontStyle.Regular);

            tabs.BackColor = Theme.TabBaseColor;
            tabs.ForeColor = Theme.TABTextColor;
            // RenderMode is set before Renderer because assigning RenderMode afterwards would
            // replace the custom renderer with a stock one.
            tabs.RenderMode = ToolStripRenderMode.Professional;
            tabs.Renderer = new MotorsportToolStripRenderer();
            tabs.Padding = new Padding(2, 2, 2, 1);

            splitContainer.BackColor = Theme.BorderSubtle;
            splitContainer.Panel1.BackColor = Theme.SurfaceHeader;
            splitContainer.Panel2.BackColor = Theme.Canvas;
            splitContainer.SplitterWidth = 6;
            mainPanel.BackColor = Theme.Canvas;

            if (statusStrip != null)
            {
                statusStrip.BackColor = Theme.StatusStripGeneralBack;
                statusStrip.ForeColor = Theme.TextPrimary;
                statusStrip.Font = Theme.UiFont(8.25f, FontStyle.Regular);
                statusStrip.RenderMode = ToolStripRenderMode.Professional;
                statusStrip.Renderer = new MotorsportToolStripRenderer();
            }
        }

        public static void ApplyNavigationTree(TreeView treeView, TextBox searchTextBox)
        {
            treeView.BackColor = Theme.SurfaceHeader;
            treeView.ForeColor = Theme.TextPrimary;
            treeView.LineColor = Theme.BorderStrong;
            treeView.BorderStyle = BorderStyle.None;
            treeView.Font = Theme.UiFont(8.75f, FontStyle.Regular);
            // Keeps the selected node highlighted while focus is elsewhere, such as in the search
            // box.
            treeView.HideSelection = false;
            treeView.FullRowSelect = true;
            treeView.ItemHeight = 25;

            searchTextBox.BackColor = Theme.SurfaceSunken;
            searchTextBox.ForeColor = Theme.TextSecondary;
            searchTextBox.BorderStyle = BorderStyle.FixedSingle;
            searchTextBox.Font = Theme.UiFont(8.75f, FontStyle.Regular);
            searchTextBox.Margin = new Padding(Theme.ControlPadding);
        }

        /// <summary>
        /// With urgent set, the hover and pressed backgrounds become StatusCritical and the resting
        /// background becomes SurfaceHeader.
        /// </summary>
        public static void ApplyButton(Button button, bool urgent = false)
        {
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderColor = urgent ? Theme.BorderStrong : Theme.BorderStrong;
            button.FlatAppearance.BorderSize = 1;
            button.FlatAppearance.MouseOverBackColor = urgent ? Theme.StatusCritical : Theme.AccentTelemetrySoft;
            button.FlatAppearance.MouseDownBackColor = urgent ? Theme.StatusCritical : Theme.AccentSelection;
            button.BackColor = urgent ? Theme.SurfaceHeader : Theme.SurfaceRaised;
            button.ForeColor = Theme.TextPrimary;
            button.Font = Theme.UiBoldFont(7.25f);
            button.MinimumSize = new Size(20, 20);
            button.Padding = new Padding(2, 0, 2, 0);
            // Without this, the visual-style background would be painted instead of BackColor.
            button.UseVisualStyleBackColor = false;
        }

        public static void ApplyInput(Control control)
        {
            control.BackColor = Theme.DriveConfigBackColor;
            control.ForeColor = Theme.DriveConfigForeColor;
            control.Font = Theme.UiFont(8.5f, FontStyle.Regular);

            // Text boxes get a flat single border and combo boxes a flat style; any other control
            // receives only the colors and font.
            if (control is TextBox textBox)
            {
                textBox.BorderStyle = BorderStyle.FixedSingle;
            }
            else if (control is ComboBox comboBox)
            {
                comboBox.FlatStyle = FlatStyle.Flat;
            }
        }

        /// <summary>
        /// Styles the descendants of root depth-first, but not root itself. Recursion continues
        /// into every child, buttons and inputs included, so controls inside nested panels are
        /// styled too. Control types not matched below keep their settings.
        /// </summary>
        public static void ApplyControlTree(Control root)
        {
            foreach (Control child in root.Controls)
            {
                if (child is Button button)
                    ApplyButton(button);
                else if (child is TextBox || child is ComboBox)
                    ApplyInput(child);
                else if (child is Label label)
                {
                    label.ForeColor = Theme.TextPrimary;
                    // Keeps each label's existing size and style and takes the font from
                    // Theme.UiFont.
                    label.Font = Theme.UiFont(label.Font.Size, label.Font.Style);
                }

                ApplyControlTree(child);
            }
        }

        /// <summary>
        /// A square-cornered professional renderer whose colors come from MotorsportColorTable.
        /// </summary>
        private sealed class MotorsportToolStripRenderer : ToolStripProfessionalRenderer
        {
            public MotorsportToolStripRenderer() : base(new MotorsportColorTable())
            {
                RoundedEdges = false;
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                using (Pen border = new Pen(Theme.BorderSubtle))
                {
                    // Replaces the default border with one line along the bottom pixel row, which
                    // separates the strip from the content below it.
                    e.Graphics.DrawLine(border, 0, e.ToolStrip.Height - 1, e.ToolStrip.Width, e.ToolStrip.Height - 1);
                }
            }
        }

        /// <summary>
        /// Each gradient's begin, middle and end return the same color, so strip backgrounds,
        /// selected and pressed menu items and image margins render flat.
        /// </summary>
        private sealed class MotorsportColorTable : ProfessionalColorTable
        {
            public override Color ToolStripGradientBegin => Theme.TabBaseColor;
            public override Color ToolStripGradientMiddle => Theme.TabBaseColor;
            public override Color ToolStripGradientEnd => Theme.TabBaseColor;
            public override Color MenuStripGradientBegin => Theme.TabBaseColor;
            public override Color MenuStripGradientEnd => Theme.TabBaseColor;
            public override Color MenuItemSelected => Theme.AccentTelemetrySoft;
            public override Color MenuItemSelectedGradientBegin => Theme.AccentTelemetrySoft;
            public override Color MenuItemSelectedGradientEnd => Theme.AccentTelemetrySoft;
            public override Color MenuItemPressedGradientBegin => Theme.AccentSelection;
            public override Color MenuItemPressedGradientEnd => Theme.AccentSelection;
            public override Color ImageMarginGradientBegin => Theme.SurfaceHeader;
            public override Color ImageMarginGradientMiddle => Theme.SurfaceHeader;
            public override Color ImageMarginGradientEnd => Theme.SurfaceHeader;
            public override Color SeparatorDark => Theme.BorderSubtle;
            public override Color SeparatorLight => Theme.BorderStrong;
        }
    }
}
