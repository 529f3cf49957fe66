using FENLAVIK.UI.Dispatcher;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    /// <summary>
    /// Extends the FENLAVIK table with support for vertical and horizontal crosshair indicators, 
    /// a ghost trail and an active cells rectangle. It understands a floating point input.
    /// </summary>
    public class GhostTrailDataGridView : DataGridView, ITaskDispatchable
    {
        #region Fields
        /// <summary>
        /// Line pen
        /// </summary>
        private Pen linePen;

        /// <summary>
        /// Rectangle pen
        /// </summary>
        private Pen rectanglePen;

        /// <summary>
        /// Position rectangle
        /// </summary>
        private Rectangle currPositionRectangle;

        /// <summary>
        /// Ghost trail pen
        /// </summary>
        private Pen ghostTrailPen;

        /// <summary>
        /// Maximum points count
        /// </summary>
        private int ghostTrailMaxPointsCount;

        /// <summary>
        /// true if the ghost trail is active.
        /// </summary>
        private bool ghostTrailActive;

        /// <summary>
        /// Buffered graphics context
        /// </summary>
        private BufferedGraphicsContext context;

        /// <summary>
        /// Buffered graphics
        /// </summary>
        private BufferedGraphics grafx;

        /// <summary>
        /// Disposed flag
        /// </summary>
        private bool disposed;
        #endregion

        #region Accessor properties
        /// <summary>
        /// Vertical line at
        /// </summary>
        public float VerticalLineAt
        {
            get
            {
                return verticalLineAt;
            }

            private set
            {
                // Changes within ToleranceLevel (0.1) are ignored, so jitter below a tenth of a
                // cell causes no repaint and leaves the stored value unchanged.
                if (Math.Abs(verticalLineAt - value) > ToleranceLevel)
                {
                    verticalLineAt = value;
                    // Splits the position into a whole cell index and a fraction inside it, e.g.
                    // 3.25 gives index 3 and fraction 0.25.
                    VerticalLineXIndex = (int)Math.Floor(verticalLineAt);
                    VerticalLineXIndexPercentage = verticalLineAt - VerticalLineXIndex;
                    RefreshLines();
                }
            }
        }

        /// <summary>
        /// Horizontal line At
        /// </summary>
        public float HorizontalLineAt
        {
            get
            {
                return horizontalLineAt;
            }

            private set
            {
                // Same 0.1 dead band as the vertical line; a move from 2.00 to 2.05 keeps the old
                // value and the old index.
                if (Math.Abs(horizontalLineAt - value) > ToleranceLevel)
                {
                    horizontalLineAt = value;
                    // Math.Floor rather than a cast, so a negative position gives a negative index
                    // instead of rounding toward zero.
                    HorizontalLineYIndex = (int)Math.Floor(horizontalLineAt);
                    HorizontalLineYIndexPercentage = horizontalLineAt - HorizontalLineYIndex;
                    RefreshLines();
                }
            }
        }

        /// <summary>
        /// Line pen
        /// </summary>
        private Pen LinePen
        {
            get
            {
                return linePen;
            }

            set
            {
                linePen = value;
                RefreshLines();
            }
        }

        /// <summary>
        /// Line color
        /// </summary>
        public Color LineColor
        {
            get { return LinePen.Color; }
            set
            {
                LinePen.Color = value;
                RefreshLines();
            }
        }

        /// <summary>
        /// Rectangle pen
        /// </summary>
        private Pen RectanglePen
        {
            get
            {
                return rectanglePen;
            }

            set
            {
                rectanglePen = value;
                RefreshLines();
            }
        }

        /// <summary>
        /// Rectangle color
        /// </summary>
        public Color RectangleColor
        {
            get { return RectanglePen.Color; }
            set
            {
                RectanglePen.Color = value;
                RefreshLines();
            }
        }

        /// <summary>
        /// Ghost trail pen
        /// </summary>
        private Pen GhostTrailPen
        {
            get
            {
                return ghostTrailPen;
            }

            set
            {
                ghostTrailPen = value;
                RefreshLines();
            }
        }

        /// <summary>
        /// Ghost trail color
        /// </summary>
        public Color GhostTrailColor
        {
            get { return GhostTrailPen.Color; }
            set
            {
                GhostTrailPen.Color = value;
                RefreshLines();
            }
        }

        /// <summary>
        /// Maximum points to be displayed for the ghost trail.
        /// </summary>
        public int GhostTrailMaxPointsCount
        {
            get
            {
                return ghostTrailMaxPointsCount;
            }

            set
            {
                // Values of 1 or less are silently ignored and the previous maximum stays in
                // force.
                if (value > 1 && value != ghostTrailMaxPointsCount)
                {
                    ghostTrailMaxPointsCount = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets value which determines if the ghost trail is active.
        /// </summary>
        public bool GhostTrailActive
        {
            get
            {
                return ghostTrailActive;
            }

            set
            {
                if (ghostTrailActive != value)
                {
                    ghostTrailActive = value;
                    // Switching the trail on or off always starts from an empty trail, so points
                    // collected while it was off are never drawn.
                    GhostTrailPoints.Clear();
                    RefreshGhostPoints();
                }
            }
        }

        /// <summary>
        /// Queue of points to be shown on the trail.
        /// </summary>
        private List<PointF> GhostTrailPoints { get; set; }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the value indicating if the vertical line is active.
        /// </summary>
        public bool VerticalLineActive { get; set; } = true;

        /// <summary>
        /// Gets the X index at which the vertical line begins.
        /// </summary>
        public int VerticalLineXIndex { get; private set; } = -1;

        /// <summary>
        /// Gets the percentage within a cell of [VerticalLineXIndex, 0] at which the vertical line begins.
        /// </summary>
        public float VerticalLineXIndexPercentage { get; private set; } = -1;

        /// <summary>
        /// Stores the current x,y position for the vertical line.
        /// </summary>
        private float verticalLineAt = -1;

        /// <summary>
        /// Gets the value indicating if the horizontal line is active.
        /// </summary>
        public bool HorizontalLineActive { get; set; } = true;

        /// <summary>
        /// Gets the Y index at which the horizontal line begins.
        /// </summary>
        public int HorizontalLineYIndex { get; private set; } = -1;

        /// <summary>
        /// Gets the horizontal percentage within a cell of [0. HorizontalLineYIndex] at which the horizontal line begins.
        /// </summary>
        public float HorizontalLineYIndexPercentage { get; private set; } = -1;

        /// <summary>
        /// Stores the current x,y position for the horizontal line.
        /// </summary>
        private float horizontalLineAt = -1;
        #endregion

        #region Message Dispatching implementation
        /// <summary>
        /// Task dispatcher used for asynchronous task handling.
        /// </summary>
        public TaskDispatcher TaskDispatcher { get; } = TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher();
        #endregion

        #region Tolerance
        /// <summary>
        /// Tolerance level for the line position.
        /// </summary>
        private float ToleranceLevel { get; set; } = 0.1f;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of GhostTrailDataGridView class.
        /// </summary>
        public GhostTrailDataGridView() : base()
        {
            GhostTrailPoints = new List<PointF>();

            // The pen is set through the property setters, which schedule a line refresh;
            // TaskDispatcher is initialised before this constructor body runs, so that call is
            // valid here.
            GhostTrailPen = new Pen(Theme.TWODTablePointsTrail);
            GhostTrailPen.Width = 0.5f;

            linePen = new Pen(Theme.TWODTableCrosshair);
            // Assigning the colour after creating the pen with the same colour only schedules
            // another refresh; the pen must exist first because LineColor reads and writes through
            // it.
            LineColor = Theme.TWODTableCrosshair;
            linePen.Width = 1f;

            rectanglePen = new Pen(Theme.TWODTableRectangle);
            RectangleColor = Theme.TWODTableRectangle;
            rectanglePen.Width = 2f;

            // Flicker-free painting
            DoubleBuffered = false;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, false);

            context = BufferedGraphicsManager.Current;
            // The buffer limit is sized one pixel larger than the control so a full-size
            // allocation fits; it is reset on every resize.
            context.MaximumBuffer = new Size(Width + 1, Height + 1);

            SizeChanged += LineDataGridView_SizeChanged;

            GhostTrailPoints.Clear();
        }

        /// <summary>
        /// Catch size change event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void LineDataGridView_SizeChanged(object sender, EventArgs e)
        {
            ResizeGraphicsBuffer();
        }
        #endregion

        #region Draw lines do
        /// <summary>
        /// Sets the current horizontal and a vertical position.
        /// </summary>
        /// <param name="x">Horizontal X value</param>
        /// <param name="y">Vertical Y value</param>
        public void SetCurrentXY(float x, float y)
        {
            // Positions are clamped to the last column and row at the top but not at the bottom,
            // so negative input passes through.
            VerticalLineAt = x < ColumnCount ? x : ColumnCount - 1;
            HorizontalLineAt = y < RowCount ? y : RowCount - 1;

            // Trail points are shifted half a cell so the trail runs through cell centres rather
            // than cell corners, e.g. x = 2 gives 2.5.
            float vx = (x + 0.5f) < ColumnCount ? (x + 0.5f) : ColumnCount;
            float vy = (y + 0.5f) < RowCount ? (y + 0.5f) : RowCount;

            // Points are recorded even while the trail is inactive; only the repaint depends on
            // GhostTrailActive.
            AddGhostPoint(new PointF(vx, vy));

            if (GhostTrailActive)
            {
                RefreshGhostPoints();
            }
        }

        /// <summary>
        /// The graphics buffer size needs to be changed.
        /// </summary>
        private void ResizeGraphicsBuffer()
        {
            // The buffer is dropped rather than resized; OnPaint allocates a new one at the
            // current size on the next paint.
            context.MaximumBuffer = new Size(Width + 1, Height + 1);

            if (grafx != null)
            {
                grafx.Dispose();
                grafx = null;
            }

            Refresh();
        }

        /// <summary>
        /// Adds a point to the list of ghost points (code reuse)
        /// </summary>
        /// <param name="point">Point to be added to the ghost trail list of points.</param>
        private void AddGhostPointToList(PointF point)
        {
            // A point is appended only if it moves more than 0.1 on either axis from the last
            // stored point, so a stationary position does not fill the trail.
            if (GhostTrailPoints.Count == 0 ||
                (Math.Abs(point.X - GhostTrailPoints.Last().X) > ToleranceLevel ||
                 Math.Abs(point.Y - GhostTrailPoints.Last().Y) > ToleranceLevel))
            {
                GhostTrailPoints.Add(point);

                // Trimming happens once the count reaches the maximum, so at most
                // GhostTrailMaxPointsCount - 1 points are kept; with a maximum of 2 the trail
                // holds a single point and is never drawn.
                if (GhostTrailPoints.Count >= GhostTrailMaxPointsCount)
                {
                    GhostTrailPoints.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Adds a ghost point.
        /// </summary>
        /// <param name="point">Point</param>
        public void AddGhostPoint(PointF point)
        {
            AddGhostPointToList(point);
        }

        /// <summary>
        /// Adds a collection of ghost points to the list of ghost points.
        /// </summary>
        /// <param name="points">Points to be added.</param>
        public void AddGhostPoints(Point[] points)
        {
            foreach (Point p in points)
            {
                // Integer points convert implicitly to PointF and pass through the same tolerance
                // and trimming rules as single points.
                AddGhostPointToList(p);
            }
        }

        /// <summary>
        /// Repaints the ghost points trail.
        /// </summary>
        private void RefreshGhostPoints()
        {
            // Painting is queued on the dispatcher instead of drawn inline, so callers on other
            // threads do not touch the control directly.
            TaskDispatcher?.ScheduleAction(UI_RefreshGhostPoints);
        }

        /// <summary>
        /// Refreshes lines
        /// </summary>
        public void RefreshLines()
        {
            TaskDispatcher?.ScheduleAction(UI_RefreshLines);
        }

        /// <summary>
        /// Draws GhostTrail to Graphics object.
        /// </summary>
        /// <param name="g">Graphics</param>
        private void DrawGhostTrailToGraphics(Graphics g)
        {
            Logger.LogVerbose("{0}:{1}: [GhostTrailActive = {2}] [GhostTrailPointsCount = {3}]  [GhostTrailMaxPointsCount = {4}]",
                nameof(GhostTrailDataGridView), nameof(DrawGhostTrailToGraphics), GhostTrailActive,
                GhostTrailPoints.Count, GhostTrailMaxPointsCount);

            // Draw ghost trail
            if (GhostTrailActive && GhostTrailPoints.Count > 1)
            {
                Logger.LogVerbose("{0}:{1}: Painting ghost points.", nameof(GhostTrailDataGridView), nameof(DrawGhostTrailToGraphics));

                GraphicsPath path = new GraphicsPath();

                List<Point> points = new List<Point>();

                foreach (PointF point in GhostTrailPoints)
                {
                    // Grid units are scaled by the size of column 1 and row 1, so this assumes
                    // uniform cell sizes and needs at least two rows and columns.
                    Point tipP = new Point((int)(point.X * Columns[1].Width), (int)(point.Y * Rows[1].Height));

                    // Points inside the current-cell box are dropped so the trail does not draw
                    // over the highlighted cell; the box is the one from the previous
                    // DrawLinesToGraphics call.
                    if (!currPositionRectangle.Contains(tipP))
                    {
                        points.Add(tipP);
                    }
                }

                if (points.Count > 0)
                {
                    // A single remaining point still forms a path but draws nothing visible.
                    path.AddLines(points.ToArray());
                    g.DrawPath(GhostTrailPen, path);
                }
            }
        }

        /// <summary>
        /// Draws lines do Graphics object.
        /// </summary>
        /// <param name="g"></param>
        private void DrawLinesToGraphics(Graphics g)
        {
            Logger.LogVerbose("{0}:{1}: [HorizontalLineAt = {2}] [VerticalLineAt = {3}] ",
                nameof(GhostTrailDataGridView), nameof(DrawLinesToGraphics), HorizontalLineAt, VerticalLineAt);

            int minVx = 0;
            int maxVx = 0;
            int minHy = 0;

            Rectangle firstCellRect = GetCellDisplayRectangle(1, 1, true);
            // Assumes at least one row and column; with an empty grid the indices become -1.
            Rectangle lastCellRect = GetCellDisplayRectangle(ColumnCount - 1, RowCount - 1, true);

            if (HorizontalLineActive && VerticalLineActive)
            {
                // The box is computed only when both lines are active; otherwise the min and max
                // values stay 0 and the crosshair segments start from the left or top edge.
                Rectangle atPosCellRect = GetCellDisplayRectangle(VerticalLineXIndex, HorizontalLineYIndex, true);

                int cellWidth = atPosCellRect.Width;
                int cellHeight = atPosCellRect.Height;

                // Pixel offset equals the cell origin plus the fraction times the width, e.g. x
                // 20, fraction 0.25 and width 40 give 30.
                int vx = (int)(atPosCellRect.X + (VerticalLineAt - VerticalLineXIndex) * atPosCellRect.Width);
                int hy = (int)(atPosCellRect.Y + ((HorizontalLineAt - HorizontalLineYIndex) * atPosCellRect.Height));

                minVx = vx;
                maxVx = vx + cellWidth;
                minHy = hy;

                // Stored for DrawGhostTrailToGraphics, which is called first on the next paint and
                // reads it to skip points.
                currPositionRectangle = new Rectangle(vx, hy, cellWidth, cellHeight);
                g.DrawRectangle(RectanglePen, vx, hy, cellWidth, cellHeight);

            }

            if (HorizontalLineActive && HorizontalLineAt > 0)
            {
                // X-axis
                g.DrawLine(LinePen, firstCellRect.X, minHy + firstCellRect.Height / 2, minVx, minHy + firstCellRect.Height / 2);
                g.DrawLine(LinePen, maxVx, minHy + firstCellRect.Height / 2, lastCellRect.X + lastCellRect.Width, minHy + firstCellRect.Height / 2);
            }

            if (VerticalLineActive && VerticalLineAt > 0)
            {
                // Y-axis 
                g.DrawLine(LinePen, minVx + firstCellRect.Width / 2, firstCellRect.Y, minVx + firstCellRect.Width / 2, minHy);
                g.DrawLine(LinePen, minVx + firstCellRect.Width / 2, minHy + firstCellRect.Height, minVx + firstCellRect.Width / 2, lastCellRect.Y + lastCellRect.Height);
            }
        }
        #endregion

        #region Interface implementation
        /// <summary>
        /// Paints element
        /// </summary>
        /// <param name="e">Paint event args</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (grafx == null)
            {
                using (Graphics contextGraphics = CreateGraphics())
                {
                    // The buffer is allocated lazily and reused until a resize or disposal clears
                    // it.
                    grafx = context.Allocate(contextGraphics, new Rectangle(0, 0, Width, Height));
                }
            }

            // Default painting
            base.OnPaint(new PaintEventArgs(grafx.Graphics, e.ClipRectangle));
            grafx.Render(e.Graphics);

            // The trail must be drawn before the lines because the line drawing updates
            // currPositionRectangle, which the trail reads.
            DrawGhostTrailToGraphics(e.Graphics);
            DrawLinesToGraphics(e.Graphics);
        }

        /// <summary>
        /// Refreshes the ghost points.
        /// </summary>
        private void UI_RefreshGhostPoints()
        {
            // Queued actions can run after the control is torn down; CreateGraphics would fail on
            // a disposed handle.
            if (IsDisposed || Disposing)
            {
                return; // No need for refresh if we are disposing this element.
            }

            if (grafx != null)
            {
                using (Graphics g = this.CreateGraphics())
                {
                    // Re-rendering the buffered grid first wipes the previous overlay before it is
                    // redrawn.
                    grafx.Render(g);
                    DrawGhostTrailToGraphics(g);
                    DrawLinesToGraphics(g);
                }
            }
        }

        /// <summary>
        /// Refreshes the lines graph.
        /// </summary>
        private void UI_RefreshLines()
        {
            if (IsDisposed || Disposing)
            {
                return; // No need for refresh if we are disposing this element.
            }

            if (grafx != null)
            {
                using (Graphics g = this.CreateGraphics())
                {
                    grafx.Render(g);
                    DrawGhostTrailToGraphics(g);
                    DrawLinesToGraphics(g);
                }
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, and the flag makes repeated calls skip the buffer cleanup.
            base.Dispose(disposing);

            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // dispose the managed resources
                if (grafx != null)
                {
                    grafx.Dispose();
                    grafx = null;
                }
            }

            disposed = true;
        }
        #endregion
        #region Logging
        private static ILogger Logger = LogRepository.Instance["Core"];
        #endregion
    }
}
