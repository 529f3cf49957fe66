using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FENLAVIK;
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;
using FENLAVIK.Xml.Model.Help;
using DradaZa;

namespace FENLAVIK.UI.Forms.Help
{
    /// <summary>
    /// Displays the release notes for both the firmware and the FENLAVIK software in a themed
    /// tabbed window.
    /// </summary>
    public class ReleaseNotesForm : Form
    {
        #region Private Members

        private static ILogger Logger = LogRepository.Instance["UI"];
        private const int NOTE_LINE_PADDING = 4;
        private const int TEXT_CELL_INDEX = 2;
        private TabControl tabControl;

        #endregion Private Members

        #region Constructor

        public ReleaseNotesForm()
        {
            Text = Strings.ReleaseNotesTitle;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ShowIcon = false;
            Size = new Size(820, 620);
            MinimumSize = new Size(560, 400);
            BackColor = Theme.ApplicationBackColour;

            tabControl = new TabControl();
            tabControl.Dock = DockStyle.Fill;
            // Software notes are added first so they are the tab shown when the window opens.
            tabControl.TabPages.Add(CreateTab(Strings.ReleaseNotesSoftwareTab, ResourcePaths.SOFTWARE_RELEASE_NOTES_XML));
            tabControl.TabPages.Add(CreateTab(Strings.ReleaseNotesFirmwareTab, ResourcePaths.FIRMWARE_RELEASE_NOTES_XML));

            Controls.Add(tabControl);
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Creates a tab containing the release notes loaded from the given embedded resource. If the resource is empty
        /// or can not be loaded then a friendly message is displayed instead of an empty grid.
        /// </summary>
        private TabPage CreateTab(string title, string resourcePath)
        {
            TabPage tab = new TabPage(title);
            tab.BackColor = Theme.ApplicationBackColour;

            ReleaseNotesEntry[] releases = LoadReleases(resourcePath);
            // An empty list covers both a failed load and a resource with no releases; either way
            // a message is shown instead of an empty grid.
            if (releases.Length == 0)
            {
                Label placeholder = new Label();
                placeholder.Text = Strings.ReleaseNotesNoneAvailable;
                placeholder.Dock = DockStyle.Fill;
                placeholder.TextAlign = ContentAlignment.MiddleCenter;
                placeholder.ForeColor = Theme.TextMuted;
                tab.Controls.Add(placeholder);
            }
            else
            {
                tab.Controls.Add(CreateGrid(releases));
            }

            return tab;
        }

        /// <summary>
        /// Deserialises a <see cref="ReleaseNotesDocument"/> from an embedded resource. Any problem during loading is
        /// logged and results in an empty release list so the window still opens.
        /// </summary>
        private ReleaseNotesEntry[] LoadReleases(string resourcePath)
        {
            try
            {
                using (Stream s = ResourceHelper.GetEmbeddedResourceAsStream(resourcePath))
                {
                    ReleaseNotesDocument document = XmlHelper.CreateObjectFromStream<ReleaseNotesDocument>(s);
                    // A document without releases, or a null result, is treated the same as an
                    // empty list so the caller only needs to check the length.
                    return document?.Releases ?? new ReleaseNotesEntry[0];
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}: Problem loading release notes resource '{2}'. Exception: {3}{4}", nameof(ReleaseNotesForm), nameof(LoadReleases), resourcePath, Environment.NewLine, ex.ToString());
                return new ReleaseNotesEntry[0];
            }
        }

        /// <summary>
        /// Creates the release notes grid themed to match the rest of the application. Each release is laid out as a single
        /// row, vertically sized to fit its bullet list, with the notes drawn in the painting event so that each note
        /// appears on its own line.
        /// </summary>
        private DataGridView CreateGrid(ReleaseNotesEntry[] releases)
        {
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.AllowUserToOrderColumns = false;
            grid.RowHeadersVisible = false;
            grid.MultiSelect = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.BorderStyle = BorderStyle.None;
            grid.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            grid.BackgroundColor = Theme.ApplicationBackColour;
            grid.GridColor = Theme.BorderSubtle;
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersDefaultCellStyle.BackColor = Theme.SurfaceHeader;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Theme.TextPrimary;
            grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Theme.SurfaceHeader;
            grid.DefaultCellStyle.BackColor = Theme.ApplicationBackColour;
            grid.DefaultCellStyle.ForeColor = Theme.TextSecondary;
            grid.DefaultCellStyle.SelectionBackColor = Theme.NavigationRowSelected;
            grid.DefaultCellStyle.SelectionForeColor = Theme.TextPrimary;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

            DataGridViewTextBoxColumn versionColumn = new DataGridViewTextBoxColumn();
            versionColumn.HeaderText = Strings.ReleaseNotesVersionColumn;
            versionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            versionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            grid.Columns.Add(versionColumn);

            DataGridViewTextBoxColumn dateColumn = new DataGridViewTextBoxColumn();
            dateColumn.HeaderText = Strings.ReleaseNotesDateColumn;
            dateColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            dateColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            grid.Columns.Add(dateColumn);

            DataGridViewTextBoxColumn notesColumn = new DataGridViewTextBoxColumn();
            notesColumn.HeaderText = Strings.ReleaseNotesChangesColumn;
            notesColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            notesColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            grid.Columns.Add(notesColumn);

            // The font is only needed to measure line height while rows are added, so it is
            // disposed once sizing is done.
            using (Font noteFont = Theme.UiFont(8.75f, FontStyle.Regular))
            {
                foreach (ReleaseNotesEntry release in releases)
                {
                    // A release with no notes element still gets a row; the empty array keeps the
                    // height calculation and painting loop valid.
                    ReleaseNote[] notes = release.Notes ?? new ReleaseNote[0];
                    // The notes array itself is stored as the cell value so the painting handler
                    // can read each note and its highlight flag directly.
                    int rowIndex = grid.Rows.Add(release.Version, release.Date, notes);
                    // Must use the same font size and padding as Grid_CellPainting, otherwise the
                    // drawn lines will not fit the row height computed here.
                    int lineHeight = noteFont.Height + NOTE_LINE_PADDING;
                    // Height reserves one line even when a release has no notes, plus a bottom
                    // margin. Example: a font height of 15 gives lineHeight 19, so three notes
                    // give 3 * 19 + 4 = 61 pixels.
                    grid.Rows[rowIndex].Height = Math.Max(lineHeight, notes.Length * lineHeight) + NOTE_LINE_PADDING;
                }
            }

            grid.CellPainting += Grid_CellPainting;
            // Clears the default selection of the first row so no release appears selected when
            // the window opens.
            grid.ClearSelection();

            return grid;
        }

        /// <summary>
        /// Draws the release notes as a vertical list of bullet points within their cell. The text is supplied as a
        /// <see cref="ReleaseNote"/> array on each row, which avoids having to parse it back out of a delimited string.
        /// </summary>
        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only the changes column is custom drawn; header row (index -1) and the version and
            // date cells fall through to default painting. TEXT_CELL_INDEX must match the position
            // at which the notes column is added in CreateGrid.
            if (e.RowIndex < 0 || e.ColumnIndex != TEXT_CELL_INDEX)
            {
                return;
            }

            // Background is painted with selection state so a selected row keeps its highlight
            // behind the custom text.
            e.PaintBackground(e.CellBounds, true);

            ReleaseNote[] notes = e.Value as ReleaseNote[];
            if (notes != null)
            {
                // Plain notes brighten on selected rows to stay readable against the selection
                // colour; highlighted notes already use the primary colour.
                Color bulletColor = (e.State & DataGridViewElementStates.Selected) != 0 ? Theme.TextPrimary : Theme.TextSecondary;
                Color highlightColor = Theme.TextPrimary;

                using (Font noteFont = Theme.UiFont(8.75f, FontStyle.Regular))
                using (Font highlightFont = Theme.UiBoldFont(8.75f))
                {
                    int lineHeight = noteFont.Height + NOTE_LINE_PADDING;
                    // Small top inset so the first bullet does not touch the row border.
                    int y = e.CellBounds.Y + 2;

                    foreach (ReleaseNote note in notes)
                    {
                        Font font = note.Highlight ? highlightFont : noteFont;
                        Color color = note.Highlight ? highlightColor : bulletColor;
                        Rectangle lineBounds = new Rectangle(e.CellBounds.X + 4, y, e.CellBounds.Width - 8, lineHeight);
                        // NoPrefix stops an ampersand in note text being treated as a mnemonic;
                        // EndEllipsis truncates notes wider than the cell instead of wrapping into
                        // the next line.
                        TextRenderer.DrawText(e.Graphics, ("• " + note.Text), font, lineBounds, color, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                        y += lineHeight;
                    }
                }
            }

            // Marks the cell as fully painted even when the value is not a note array, so the
            // default text rendering of the array never appears.
            e.Handled = true;
        }

        #endregion Private Methods
    }
}
