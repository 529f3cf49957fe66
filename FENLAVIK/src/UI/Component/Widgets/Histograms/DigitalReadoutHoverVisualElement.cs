using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FENLAVIK.UI.Component.Widgets.Histograms
{
    /// <summary>
    /// Visual element for a hover info (i.e. a popup window follows hover) display in a Chart. 
    /// UIElement is a Grid with a column and up to [rows] rows. 
    /// Client sets the actual number of displayed rows and the text pertinent to each. 
    /// Client moves the element with mouse position in Canvas. 
    /// Client dynamically changes HorizontalAlignment and VerticalAlignment to keep displayed. 
    /// 
    /// This is how they do it in LiveCharts:
    ///     https://github.com/Live-Charts/Live-Charts/blob/master/Examples/WPF/GeneralStyles/TooltipStyles/VisualElementLineSeriesHoverInfoSample.xaml
    /// </summary>
    public class DigitalReadoutHoverVisualElement : LiveCharts.Wpf.VisualElement
    {
        public System.Windows.Controls.Grid Grid { get; private set; }
        public System.Windows.Controls.TextBlock[] RowItems { get; private set; }

        /// <summary>
        /// This is the actual rows (of the [rows] defined on element creation) to be 
        /// alignment changes depending on rows to keep the element displayed.
        /// </summary>
        private int actualRows;
        private int RowCount { get; set; }

        public DigitalReadoutHoverVisualElement(int rows)
        {
            // With zero or negative rows nothing is built, so Grid and RowItems stay null and
            // ClearRows or AddRow would then throw.
            if (rows <= 0) return;

            RowCount = rows;
            RowItems = new TextBlock[rows];
            Grid = new Grid();
            Grid.Margin = new Thickness(3, 3, 3, 3);

            var column = new ColumnDefinition();
            Grid.ColumnDefinitions.Add(column);
            for (int row = 0; row < rows; row++)
            {
                var rowItem = new RowDefinition();
                Grid.RowDefinitions.Add(rowItem);
                var rowText = new TextBlock
                {
                    Text = "",
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Bottom
                };
                rowText.FontSize = 14;
                rowText.Padding = new Thickness(4, 4, 4, 4);

                RowItems[row] = rowText;
                Grid.SetRow(rowText, row);
                Grid.Children.Add(rowText);
            }

            // This margin sits on the visual element, outside the grid's own 3-unit margin, so the
            // text is inset twice.
            Margin = new Thickness(3, 3, 3, 3);
            // Assigned last so the grid is handed over with every row already in place.
            UIElement = Grid;
        }

        public void LeftAlign()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            // More than two filled rows makes the readout tall, so it hangs down from the anchor
            // point instead of centring on it.
            if (actualRows > 2)
            {
                VerticalAlignment = VerticalAlignment.Top;
            }
            else
            {
                VerticalAlignment = VerticalAlignment.Center;
            }
        }

        public void RightAlign()
        {
            HorizontalAlignment = HorizontalAlignment.Right;
            if (actualRows > 2)
            {
                VerticalAlignment = VerticalAlignment.Top;
            }
            else
            {
                VerticalAlignment = VerticalAlignment.Center;
            }
        }

        public void ClearRows()
        {
            actualRows = 0;
            // Empty text is what marks a row as free for AddRow, so clearing must reset every
            // row's text, not just the count.
            foreach (var textblock in RowItems)
            {
                textblock.Text = "";
                textblock.Foreground = Brushes.Transparent;
            }
        }

        public void AddRow(string text, Brush color)
        {
            // The count rises even when no empty row is left, so it can exceed the number of rows
            // built.
            actualRows++;
            foreach (var textblock in RowItems)
            {
                // Fills the first row with empty text; an empty text argument leaves that row
                // looking free, so the next call writes into it again.
                if (textblock.Text.Length == 0)
                {
                    textblock.Text = text;
                    textblock.Foreground = color;
                    break;
                }
            }
        }
    }
}
