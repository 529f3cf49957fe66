/*
 * Defines a dark colour palette and static helpers that apply it to WinForms controls, plus Paint
 * handlers that redraw disabled text in DisabledFore. Each Apply method sets colours directly, and
 * several attach a Paint or DrawItem handler. Handlers are always removed and then re-added, so
 * applying the theme twice leaves one subscription. Every size in the painting code is a 96-DPI
 * value scaled as value * Dpi / 96d, often with a floor. ApplyDisabledTextFix hooks only the
 * controls present under the root when it is called, so it has to run after the form's children
 * exist.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Themes {
	internal static class VisualDesignerTheme {
		/// <summary>
		/// Static palette shared by the Apply methods, the paint handlers and the nested ColorTable
		/// renderer.
		/// </summary>
		public static readonly Color ShellBack = Color.FromArgb(16, 20, 24);
		public static readonly Color PanelBack = Color.FromArgb(31, 36, 41);
		public static readonly Color PanelHeaderBack = Color.FromArgb(58, 66, 75);
		public static readonly Color PanelBorder = Color.FromArgb(76, 86, 98);
		public static readonly Color RowBack = Color.FromArgb(35, 40, 45);
		public static readonly Color RowBackAlt = Color.FromArgb(39, 45, 51);
		public static readonly Color Fore = Color.White;
		public static readonly Color MutedFore = Color.FromArgb(197, 207, 219);
		public static readonly Color DisabledFore = Color.FromArgb(130, 142, 155);
		public static readonly Color Accent = Color.FromArgb(0, 194, 255);
		public static readonly Color AccentSelected = Color.FromArgb(0, 122, 204);
		public static readonly Color Danger = Color.FromArgb(232, 92, 92);
		public static readonly Color Line = Color.FromArgb(72, 82, 94);

		/// <summary>
		/// The control's DeviceDpi. Mono's WinForms has no DeviceDpi, and a method naming it fails
		/// to compile there, so under Mono this gives 96 without reaching it.
		/// </summary>
		public static int Dpi(Control control) {
			// Returning 96 makes every caller's value * Dpi / 96d factor equal 1 under Mono, so
			// sizes there stay at their 96-DPI values.
			return Type.GetType("Mono.Runtime") != null ? 96 : DeviceDpi(control);
		}

		static int DeviceDpi(Control control) {
			return control.DeviceDpi;
		}

		public static void ApplyToToolStrip(ToolStrip strip) {
			strip.BackColor = ShellBack;
			strip.ForeColor = Fore;
			strip.RenderMode = ToolStripRenderMode.Professional;
			// The ColorTable instance gives the professional renderer the palette colours for
			// strip backgrounds, menus, separators and button states.
			strip.Renderer = new ToolStripProfessionalRenderer(new ColorTable());
		}

		public static void ApplyToComboBox(ComboBox comboBox) {
			comboBox.BackColor = RowBack;
			comboBox.ForeColor = Fore;
			comboBox.FlatStyle = FlatStyle.Flat;
			// Fixed owner-draw makes DrawComboBoxItem paint both the list items and the edit
			// portion. ItemHeight below is the height used for each drawn item.
			comboBox.DrawMode = DrawMode.OwnerDrawFixed;
			// Height is the larger of the font height plus scaled padding and a scaled minimum. At
			// 144 DPI with a 15 px font: padding max(2, 6) = 6 gives 21, the minimum max(18, 33) =
			// 33, so ItemHeight = 33.
			comboBox.ItemHeight = Math.Max(
				comboBox.Font.Height + Math.Max(2, (int) Math.Round(4 * Dpi(comboBox) / 96d)),
				Math.Max(18, (int) Math.Round(22 * Dpi(comboBox) / 96d)));
			// Removing a handler that is not attached does nothing, so this -=/+= pair attaches
			// exactly one handler however often the theme is applied.
			comboBox.DrawItem -= DrawComboBoxItem;
			comboBox.DrawItem += DrawComboBoxItem;
		}

		public static void ApplyToTextBox(TextBox textBox) {
			textBox.BackColor = RowBack;
			textBox.ForeColor = Fore;
			textBox.BorderStyle = BorderStyle.FixedSingle;
		}

		public static void ApplyToButton(Button button, bool primary = false, bool destructive = false) {
			// Destructive only changes the text and border colour, and primary sets the
			// backgrounds. With both true the button gets an AccentSelected back, Danger text and
			// a Danger border.
			button.BackColor = primary ? AccentSelected : PanelBack;
			button.ForeColor = destructive ? Danger : Fore;
			button.FlatStyle = FlatStyle.Flat;
			// Without this, visual styles would paint the background and BackColor would be
			// ignored.
			button.UseVisualStyleBackColor = false;
			button.FlatAppearance.BorderColor = destructive ? Danger : primary ? Accent : PanelBorder;
			button.FlatAppearance.BorderSize = 1;
			button.FlatAppearance.MouseOverBackColor = primary ? Accent : PanelHeaderBack;
			button.FlatAppearance.MouseDownBackColor = AccentSelected;
			button.Paint -= PaintDisabledButton;
			button.Paint += PaintDisabledButton;
		}

		public static void ApplyToListBox(ListBox listBox) {
			listBox.BackColor = RowBack;
			listBox.BorderStyle = BorderStyle.FixedSingle;
			listBox.ForeColor = Fore;
		}

		public static void ApplyToPropertyGrid(PropertyGrid grid) {
			grid.BackColor = PanelBack;
			grid.CategoryForeColor = Accent;
			// GetProperty returns null when the property does not exist, and ?. then skips the
			// SetValue call.
			typeof(PropertyGrid).GetProperty("CategorySplitterColor")?.SetValue(grid, Line); // absent from Mono's PropertyGrid
			grid.CommandsBackColor = PanelBack;
			typeof(PropertyGrid).GetProperty("CommandsBorderColor")?.SetValue(grid, Line); // absent from Mono's PropertyGrid
			grid.CommandsForeColor = Fore;
			typeof(PropertyGrid).GetProperty("DisabledItemForeColor")?.SetValue(grid, DisabledFore); // absent from Mono's PropertyGrid
			grid.HelpBackColor = Color.FromArgb(39, 45, 52);
			typeof(PropertyGrid).GetProperty("HelpBorderColor")?.SetValue(grid, Line); // absent from Mono's PropertyGrid
			grid.HelpForeColor = MutedFore;
			grid.LineColor = Line;
			typeof(PropertyGrid).GetProperty("SelectedItemWithFocusBackColor")?.SetValue(grid, AccentSelected); // absent from Mono's PropertyGrid
			typeof(PropertyGrid).GetProperty("SelectedItemWithFocusForeColor")?.SetValue(grid, Fore); // absent from Mono's PropertyGrid
			grid.ViewBackColor = RowBack;
			typeof(PropertyGrid).GetProperty("ViewBorderColor")?.SetValue(grid, Line); // absent from Mono's PropertyGrid
			grid.ViewForeColor = Fore;
			// A PropertyGrid holds its own ToolStrip as a child control, and this walk finds and
			// styles it.
			ApplyToNestedToolStrips(grid);
		}

		/// <summary>
		/// Only direct children of the group are restyled. Controls nested in inner panels keep
		/// their colours.
		/// </summary>
		public static void ApplyToSettingsGroup(GroupBox group) {
			group.BackColor = PanelBack;
			group.ForeColor = Accent;
			foreach (Control child in group.Controls) {
				if (child is Label) {
					child.ForeColor = MutedFore;
				} else if (child is CheckBox || child is RadioButton) {
					child.BackColor = PanelBack;
					child.ForeColor = Fore;
				}
			}
		}

		/// <summary>
		/// Recurses depth-first through every descendant. Controls of types that HookDisabledText
		/// ignores are still walked, so their children get hooked.
		/// </summary>
		public static void ApplyDisabledTextFix(Control root) {
			if (root == null) {
				return;
			}

			HookDisabledText(root);
			foreach (Control child in root.Controls) {
				ApplyDisabledTextFix(child);
			}
		}

		static void HookDisabledText(Control control) {
			if (control is GroupBox) {
				control.Paint -= PaintDisabledGroupBox;
				control.Paint += PaintDisabledGroupBox;
			} else if (control is CheckBox || control is RadioButton) {
				control.Paint -= PaintDisabledCheckBox;
				control.Paint += PaintDisabledCheckBox;
			} else if (control is Label) {
				control.Paint -= PaintDisabledLabel;
				control.Paint += PaintDisabledLabel;
			}
		}

		/// <summary>
		/// Does nothing while the label is enabled or empty. Otherwise it fills the whole client
		/// area with BackColor, which covers anything drawn there earlier, and then draws the text
		/// inside the padding in DisabledFore.
		/// </summary>
		static void PaintDisabledLabel(object sender, PaintEventArgs e) {
			Label label = sender as Label;
			// UseMnemonic false adds NoPrefix, so an ampersand is drawn as a literal character
			// rather than an underline marker.
			if (label == null || label.Enabled || string.IsNullOrEmpty(label.Text)) {
				return;
			}

			Rectangle bounds = Rectangle.FromLTRB(
				label.ClientRectangle.Left + label.Padding.Left,
				label.ClientRectangle.Top + label.Padding.Top,
				label.ClientRectangle.Right - label.Padding.Right,
				label.ClientRectangle.Bottom - label.Padding.Bottom);
			using (SolidBrush background = new SolidBrush(label.BackColor)) {
				e.Graphics.FillRectangle(background, label.ClientRectangle);
			}
			TextRenderer.DrawText(
				e.Graphics,
				label.Text,
				label.Font,
				bounds,
				DisabledFore,
				GetTextFormatFlags(label.TextAlign, false) | (label.UseMnemonic ? 0 : TextFormatFlags.NoPrefix));
		}

		/// <summary>
		/// Only the area to the right of the glyph is filled and redrawn, so the check or radio
		/// glyph keeps its own disabled look. At 96 DPI without visual styles the glyph is 13 px
		/// and the spacing 4 px, so on a 100 px wide box the text starts at x = 17 and is 83 px
		/// wide.
		/// </summary>
		static void PaintDisabledCheckBox(object sender, PaintEventArgs e) {
			ButtonBase box = sender as ButtonBase;
			if (box == null || box.Enabled || string.IsNullOrEmpty(box.Text)) {
				return;
			}

			int glyphWidth = GetDisabledGlyphWidth(e.Graphics, box);
			int spacing = Math.Max(2, (int) Math.Round(4 * Dpi(box) / 96d));
			Rectangle bounds = new Rectangle(
				glyphWidth + spacing,
				0,
				Math.Max(0, box.ClientSize.Width - glyphWidth - spacing),
				box.ClientSize.Height);
			using (SolidBrush background = new SolidBrush(box.BackColor)) {
				e.Graphics.FillRectangle(background, bounds);
			}
			TextRenderer.DrawText(
				e.Graphics,
				box.Text,
				box.Font,
				bounds,
				DisabledFore,
				GetTextFormatFlags(box.TextAlign, false) | (box.UseMnemonic ? 0 : TextFormatFlags.NoPrefix));
		}

		static int GetDisabledGlyphWidth(Graphics graphics, ButtonBase box) {
			// With visual styles on, the renderer reports the real glyph width. Otherwise 13 px is
			// scaled: at 144 DPI 19.5 rounds to even, giving 20.
			if (Application.RenderWithVisualStyles) {
				return box is CheckBox
					? CheckBoxRenderer.GetGlyphSize(graphics, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled).Width
					: RadioButtonRenderer.GetGlyphSize(graphics, System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedDisabled).Width;
			}

			return (int) Math.Round(13 * Dpi(box) / 96d);
		}

		/// <summary>
		/// Repaints only the caption strip, not the frame. The caption starts at a scaled inset (8
		/// px at 96 DPI, 10 at 120, never below 4) and is as wide as the measured single-line text,
		/// clipped to the box width minus that inset.
		/// </summary>
		static void PaintDisabledGroupBox(object sender, PaintEventArgs e) {
			GroupBox box = sender as GroupBox;
			if (box == null || box.Enabled || string.IsNullOrEmpty(box.Text)) {
				return;
			}

			int horizontalInset = Math.Max(4, (int) Math.Round(8 * Dpi(box) / 96d));
			Size textSize = TextRenderer.MeasureText(
				e.Graphics,
				box.Text,
				box.Font,
				new Size(box.Width, box.Font.Height),
				TextFormatFlags.SingleLine);
			Rectangle bounds = new Rectangle(
				horizontalInset,
				0,
				Math.Min(textSize.Width, Math.Max(0, box.Width - horizontalInset)),
				textSize.Height);
			using (SolidBrush background = new SolidBrush(box.BackColor)) {
				e.Graphics.FillRectangle(background, bounds);
			}
			TextRenderer.DrawText(e.Graphics, box.Text, box.Font, bounds, DisabledFore, TextFormatFlags.SingleLine);
		}

		/// <summary>
		/// Recurses through every descendant, so tool strips at any depth are themed.
		/// </summary>
		static void ApplyToNestedToolStrips(Control parent) {
			foreach (Control child in parent.Controls) {
				ToolStrip strip = child as ToolStrip;
				if (strip != null) {
					ApplyToToolStrip(strip);
				}

				if (child.HasChildren) {
					ApplyToNestedToolStrips(child);
				}
			}
		}

		/// <summary>
		/// Paints the whole disabled button itself: a PanelBack fill, a one-pixel Line border, then
		/// text inset by scaled margins with an ellipsis. At 96 DPI a 100x30 button gets an 84x26
		/// text area.
		/// </summary>
		static void PaintDisabledButton(object sender, PaintEventArgs e) {
			Button button = sender as Button;
			if (button == null || button.Enabled) {
				return;
			}

			using (SolidBrush background = new SolidBrush(PanelBack)) {
				e.Graphics.FillRectangle(background, button.ClientRectangle);
			}
			ControlPaint.DrawBorder(
				e.Graphics,
				button.ClientRectangle,
				Line,
				ButtonBorderStyle.Solid);
			int horizontalInset = Math.Max(4, (int) Math.Round(8 * Dpi(button) / 96d));
			int verticalInset = Math.Max(1, (int) Math.Round(2 * Dpi(button) / 96d));
			Rectangle textBounds = Rectangle.Inflate(button.ClientRectangle, -horizontalInset, -verticalInset);
			TextRenderer.DrawText(
				e.Graphics,
				button.Text,
				button.Font,
				textBounds,
				DisabledFore,
				GetTextFormatFlags(button.TextAlign) | TextFormatFlags.EndEllipsis);
		}

		/// <summary>
		/// Buttons use single-line text.
		/// </summary>
		static TextFormatFlags GetTextFormatFlags(ContentAlignment alignment) {
			return GetTextFormatFlags(alignment, true);
		}

		/// <summary>
		/// Maps ContentAlignment to one horizontal and one vertical TextRenderer flag, with the
		/// center values falling into the default branches. For example, MiddleCenter gives
		/// HorizontalCenter | VerticalCenter, and with singleLine false it adds WordBreak so labels
		/// wrap.
		/// </summary>
		static TextFormatFlags GetTextFormatFlags(ContentAlignment alignment, bool singleLine) {
			TextFormatFlags flags;
			switch (alignment) {
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					flags = TextFormatFlags.Left;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					flags = TextFormatFlags.Right;
					break;
				default:
					flags = TextFormatFlags.HorizontalCenter;
					break;
			}

			switch (alignment) {
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					flags |= TextFormatFlags.Top;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					flags |= TextFormatFlags.Bottom;
					break;
				default:
					flags |= TextFormatFlags.VerticalCenter;
					break;
			}

			return flags | (singleLine ? TextFormatFlags.SingleLine : TextFormatFlags.WordBreak);
		}

		static void DrawComboBoxItem(object sender, DrawItemEventArgs e) {
			ComboBox comboBox = sender as ComboBox;
			if (comboBox == null) {
				return;
			}

			// The ComboBoxEdit check keeps the closed box's edit area on RowBack even when its
			// item counts as selected. Only highlighted rows in the open list get AccentSelected.
			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected &&
				(e.State & DrawItemState.ComboBoxEdit) != DrawItemState.ComboBoxEdit;
			Color back = selected ? AccentSelected : RowBack;
			using (SolidBrush background = new SolidBrush(back)) {
				e.Graphics.FillRectangle(background, e.Bounds);
			}

			// An index of -1, which is used when there is no current item, or any index outside
			// Items falls back to the combo box's Text.
			string text = e.Index >= 0 && e.Index < comboBox.Items.Count
				? comboBox.GetItemText(comboBox.Items[e.Index])
				: comboBox.Text;
			Color foreColor = comboBox.Enabled ? Fore : DisabledFore;
			int horizontalInset = Math.Max(2, (int) Math.Round(3 * Dpi(comboBox) / 96d));
			Rectangle textRectangle = new Rectangle(
				e.Bounds.X + horizontalInset, e.Bounds.Y,
				Math.Max(0, e.Bounds.Width - horizontalInset * 2), e.Bounds.Height);
			TextRenderer.DrawText(
				e.Graphics, text, comboBox.Font, textRectangle, foreColor,
				TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);

			if ((e.State & DrawItemState.Focus) == DrawItemState.Focus) {
				ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, foreColor, back);
			}
		}

		/// <summary>
		/// Every gradient's begin, middle and end return the same colour, so strips and menus
		/// render flat.
		/// </summary>
		private sealed class ColorTable : ProfessionalColorTable {
			public override Color ToolStripGradientBegin { get { return VisualDesignerTheme.ShellBack; } }
			public override Color ToolStripGradientMiddle { get { return VisualDesignerTheme.ShellBack; } }
			public override Color ToolStripGradientEnd { get { return VisualDesignerTheme.ShellBack; } }
			public override Color ToolStripBorder { get { return VisualDesignerTheme.PanelBorder; } }
			public override Color ToolStripDropDownBackground { get { return VisualDesignerTheme.PanelBack; } }
			public override Color ImageMarginGradientBegin { get { return VisualDesignerTheme.PanelBack; } }
			public override Color ImageMarginGradientMiddle { get { return VisualDesignerTheme.PanelBack; } }
			public override Color ImageMarginGradientEnd { get { return VisualDesignerTheme.PanelBack; } }
			public override Color SeparatorDark { get { return VisualDesignerTheme.PanelBorder; } }
			public override Color SeparatorLight { get { return VisualDesignerTheme.Line; } }
			public override Color ButtonSelectedGradientBegin { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color ButtonSelectedGradientMiddle { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color ButtonSelectedGradientEnd { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color ButtonPressedGradientBegin { get { return VisualDesignerTheme.AccentSelected; } }
			public override Color ButtonPressedGradientMiddle { get { return VisualDesignerTheme.AccentSelected; } }
			public override Color ButtonPressedGradientEnd { get { return VisualDesignerTheme.AccentSelected; } }
			public override Color MenuItemSelected { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color MenuItemBorder { get { return VisualDesignerTheme.Accent; } }
			public override Color MenuItemPressedGradientBegin { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color MenuItemPressedGradientMiddle { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color MenuItemPressedGradientEnd { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color CheckBackground { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color CheckSelectedBackground { get { return VisualDesignerTheme.PanelHeaderBack; } }
			public override Color CheckPressedBackground { get { return VisualDesignerTheme.AccentSelected; } }
		}
	}
}
