/*
 * Draws a table as a shaded 3D surface over its two input axes, with a labelled axis box, a live
 * cursor and a selected cell, inside a WinForms control that can be rotated, zoomed with the wheel
 * and panned with the middle button. Setting Table or changing the angles runs UpdatePoints. It
 * builds one vertex per cell in row-major order, colours each by value, centres and scales them so
 * all three axes match the X span, has CreateAxis fill the fixed-layout axis arrays, and rotates
 * everything by the stored angles. OnPaint then depth-sorts cells and lines for drawing, thins and
 * places the axis labels, and draws the cursor markers and two readout chips. GraphicsViewPort
 * turns model coordinates into pixels and holds zoom and pan, while a static message filter shared
 * by all instances sends wheel messages to the graph under the pointer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Providers;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    /// <summary>
    /// Each vertex keeps two coordinate sets: the table values in its original fields, and the
    /// centred, scaled, rotated model coordinates in x, y, z that GraphicsViewPort maps to pixels.
    /// A change of table or angle rebuilds both the vertex array and the axis arrays before the
    /// next paint.
    /// </summary>
    public class Graph3D : Control
    {
        /// <summary>
        /// Zoom multiplier for one wheel notch. ZoomByWheelDelta raises it to the notch count, so
        /// two notches give 1.12² ≈ 1.254 and minus one notch gives about 0.893.
        /// </summary>
        private const double MouseWheelZoomStep = 1.12;
        /// <summary>
        /// Windows mouse-wheel message id, matched by the message filter below.
        /// </summary>
        private const int WM_MOUSEWHEEL = 0x20A;
        /// <summary>
        /// Shared by every instance so the message filter is added to the application only once per
        /// process.
        /// </summary>
        private static bool wheelMessageFilterInstalled;
        /// <summary>
        /// Live graphs that may receive wheel zoom. They are added in the constructor, removed on
        /// Disposed, and searched newest first by FindWheelZoomGraph.
        /// </summary>
        private static readonly List<Graph3D> WheelZoomGraphs = new List<Graph3D>();

        /// <summary>
        /// Win32 call that returns the window handle at a screen point; it is called only when not
        /// running under Mono.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern IntPtr WindowFromPoint(Point point);

        GraphicsViewPort viewport;
        PointClass[] points;
        int pointCount;
        /// <summary>
        /// extentValues holds the bounds in table units, taken before centring and scaling. extents
        /// holds the bounds after scaling but before rotation; it sizes the axis box and the
        /// viewport.
        /// </summary>
        Extent extentValues, extents;
        /// <summary>
        /// False until the Table setter has built the vertices and the viewport. OnPaint, zoom and
        /// resize do nothing before that, and UpdatePoints rebuilds the vertex array whenever it is
        /// false.
        /// </summary>
        bool initialized;
        TableModel table;
        /// <summary>
        /// The image of one table Z unit after the same scale and rotations as the vertices; IncZ
        /// moves a vertex along it.
        /// </summary>
        PointClass yVec;
        /// <summary>
        /// Live cursor position as a fractional column (cursorX) and row (cursorY). It is drawn by
        /// bilinear interpolation between vertices, so it can sit between grid points.
        /// </summary>
        double cursorX;
        double cursorY;
        /// <summary>
        /// Set by a middle-button press and cleared on its release. While set, each mouse move pans
        /// by the distance from middleMousePanPoint, which is then updated.
        /// </summary>
        bool middleMousePanning;
        Point middleMousePanPoint;
        /// <summary>
        /// View angles in degrees, applied as Z, then Y, then X rotation. Each rebuild starts again
        /// from the table values instead of adding to the last rotation.
        /// </summary>
        double angleX;
        double angleY;
        double angleZ;
        private IContainer components;

        /// <summary>
        /// When true, DrawGraph skips the shaded cells and draws only the grid and axis lines.
        /// </summary>
        public bool Wireframe
        {
            get; set;
        }

        /// <summary>
        /// Assigning a non-null table clears initialized so UpdatePoints makes a new vertex array,
        /// resets the view to 70, 0, 25 degrees, and sizes a new viewport from the fresh extents.
        /// Assigning null only stores the value.
        /// </summary>
        public TableModel Table
        {
            get { return table; }
            set
            {
                table = value;
                if (value != null)
                {
                    initialized = false;
                    Set_viewport_angle(70, 0, 25);
                    // The viewport spans the scaled X range padded by half its width on each side.
                    // Its Y bounds are passed as max-plus-pad, then min-minus-pad, so its vertical
                    // span is negative and larger model y values land nearer the top. The vertical
                    // padding is half the scaled Z range.
                    viewport = new GraphicsViewPort((int)(extents.minX - extents.width / 2), (int)(extents.maxY + extents.height / 2), (int)(extents.maxX + extents.width / 2), (int)(extents.minY - extents.height / 2), Width, Height);

                    initialized = true;
                    redrawGraph = true;

                    Invalidate(false);
                }
            }
        }

        public IDataProvider Input0MeasurementUnitDataProvider
        {
            get; set;
        }

        public IDataProvider Input1MeasurementUnitDataProvider
        {
            get; set;
        }

        /// <summary>
        /// When set, output values are shown through this provider. GetDisplayOutputValue casts it
        /// to ILabelProvider, so it must implement that interface too.
        /// </summary>
        public IDataProvider OutputMeasurementUnitDataProvider
        {
            get; set;
        }

        /// <summary>
        /// Registers the instance for wheel zoom and hooks Disposed to unregister it. The selected
        /// cell starts at 0, 0, and the control is made selectable and a tab stop so it can take
        /// focus and arrow keys.
        /// </summary>
        public Graph3D()
        {
            InitializeComponent();
            SetStyle(ControlStyles.Selectable, true);
            DoubleBuffered = true;
            TabStop = true;
            SelCursorX = 0;
            SelCursorY = 0;
            Wireframe = false;
            RegisterWheelZoomGraph(this);
            Disposed += new EventHandler(Graph3D_Disposed);
        }

        /// <summary>
        /// Installs the process-wide wheel filter on first use and adds the graph; the Contains
        /// check keeps a graph from being listed twice.
        /// </summary>
        private static void RegisterWheelZoomGraph(Graph3D graph)
        {
            if (!wheelMessageFilterInstalled)
            {
                Application.AddMessageFilter(new Graph3DMouseWheelMessageFilter());
                wheelMessageFilterInstalled = true;
            }

            if (!WheelZoomGraphs.Contains(graph))
                WheelZoomGraphs.Add(graph);
        }

        /// <summary>
        /// Removes the graph from the static list so a disposed control is no longer offered wheel
        /// messages or kept reachable through the list.
        /// </summary>
        private void Graph3D_Disposed(object sender, EventArgs e)
        {
            WheelZoomGraphs.Remove(this);
        }

        /// <summary>
        /// Finds the graph to zoom for a wheel event at a screen point. A graph qualifies only if
        /// it is live, visible, enabled and has a handle. The point must be inside it, and the
        /// window under the pointer must be the graph or one of its children, so a window covering
        /// the graph blocks it. Later-registered graphs are tried first.
        /// </summary>
        private static Graph3D FindWheelZoomGraph(Point screenPoint)
        {
            Control controlUnderPointer = GetControlUnderPointer(screenPoint);
            if (controlUnderPointer == null)
                return null;

            for (int index = WheelZoomGraphs.Count - 1; index >= 0; index--)
            {
                Graph3D graph = WheelZoomGraphs[index];
                if (graph.IsDisposed || !graph.Visible || !graph.Enabled || !graph.IsHandleCreated)
                    continue;

                if (graph.RectangleToScreen(graph.ClientRectangle).Contains(screenPoint) && IsControlSelfOrDescendant(graph, controlUnderPointer))
                    return graph;
            }

            return null;
        }

        /// <summary>
        /// Resolves the window under the pointer to a WinForms control. Returns null when the
        /// platform call is skipped or the window does not belong to a control of this application.
        /// </summary>
        private static Control GetControlUnderPointer(Point screenPoint)
        {
            // A zero handle makes the filter pass every wheel message on, leaving zoom to
            // OnMouseWheel.
            IntPtr handle = Type.GetType("Mono.Runtime") != null ? IntPtr.Zero : WindowFromPoint(screenPoint); // no user32 under Mono
            if (handle == IntPtr.Zero)
                return null;

            return Control.FromChildHandle(handle);
        }

        /// <summary>
        /// Walks up the Parent chain from control and returns true once parent is reached,
        /// including when both are the same control.
        /// </summary>
        private static bool IsControlSelfOrDescendant(Control parent, Control control)
        {
            for (Control current = control; current != null; current = current.Parent)
            {
                if (current == parent)
                    return true;
            }

            return false;
        }

        #region Increment or Decrement 

        /// <summary>
        /// Selected cell as column and row indices, set by SelectNearestVertex or
        /// Set_Current_Cursor. OnPaint indexes Input0, Input1 and Output with them, so they must
        /// stay inside the table.
        /// </summary>
        public int SelCursorX
        {
            get; private set;
        }

        public int SelCursorY
        {
            get; private set;
        }

        public void Increase_MAP(double x, double y)
        {
        }

        public void Decrease_MAP(double x, double y)
        {
        }

        #endregion


        /// <summary>
        /// Raises the vertex at cell (x, y) by inc table units. The vertex moves along yVec, which
        /// already carries the scale and rotations, so its screen position changes without a
        /// rebuild; the offsets are truncated to whole numbers. All colours are then recomputed,
        /// since one edit can move the Z minimum or maximum.
        /// </summary>
        public void IncZ(double x, double y, double inc)
        {
            // Fractional coordinates are truncated toward zero; the row-major index is row × Cols
            // + column, so x 2, y 3 with 10 columns gives 32.
            PointClass pt1 = points[(int)y * table.Cols + (int)x];
            pt1 = pt1.Translate((int)(yVec.x * inc), (int)(yVec.y * inc), (int)(yVec.z * inc));
            pt1.originalZ = (float)(pt1.originalZ + inc);
            points[(int)y * table.Cols + (int)x] = pt1;

            // Uses the original fields because x, y, z hold rotated model values, while colours
            // follow table values.
            this.extentValues = this.GetOriginalExtents();
            for (int i = 0; i <= points.Length - 1; i += 1)
            {
                if (points[i] != null)
                    points[i].SetColor(Table2DColorScale.GetColor(points[i].originalZ, extentValues.minZ, extentValues.maxZ));
            }
        }

        /// <summary>
        /// Exact grid vertex. An index outside the array is caught and returned as null, which
        /// DrawCursor ignores.
        /// </summary>
        private PointClass GetPoint(int x, int y)
        {
            try
            {
                return points[(y * table.Cols) + x];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Bilinear interpolation at fractional cell coordinates. Inputs are clamped to the grid,
        /// and x1/y1 are clamped too, so the last row or column blends with itself. Example: x
        /// 1.25, y 0.5 weights columns 1 and 2 by 0.75 and 0.25, then blends rows 0 and 1 half and
        /// half. Returns null when there is no table or no vertices.
        /// </summary>
        private PointClass GetPoint(double x, double y)
        {
            try
            {
                int columnCount = table?.Cols ?? 0;
                int rowCount = table?.Rows ?? 0;
                if (points == null || columnCount <= 0 || rowCount <= 0)
                    return null;

                x = Math.Max(0, Math.Min(columnCount - 1, x));
                y = Math.Max(0, Math.Min(rowCount - 1, y));

                int x0 = (int)Math.Floor(x);
                int y0 = (int)Math.Floor(y);
                int x1 = Math.Min(x0 + 1, columnCount - 1);
                int y1 = Math.Min(y0 + 1, rowCount - 1);

                double xMix = x - x0;
                double yMix = y - y0;

                PointClass topLeft = points[(y0 * columnCount) + x0];
                PointClass topRight = points[(y0 * columnCount) + x1];
                PointClass bottomLeft = points[(y1 * columnCount) + x0];
                PointClass bottomRight = points[(y1 * columnCount) + x1];

                // The clone keeps the top-left vertex's colour and its original X and Y; only the
                // position and originalZ are blended.
                PointClass point = (PointClass)topLeft.Clone();
                point.x = Interpolate(Interpolate(topLeft.x, topRight.x, xMix), Interpolate(bottomLeft.x, bottomRight.x, xMix), yMix);
                point.y = Interpolate(Interpolate(topLeft.y, topRight.y, xMix), Interpolate(bottomLeft.y, bottomRight.y, xMix), yMix);
                point.z = Interpolate(Interpolate(topLeft.z, topRight.z, xMix), Interpolate(bottomLeft.z, bottomRight.z, xMix), yMix);
                point.originalZ = Interpolate(Interpolate(topLeft.originalZ, topRight.originalZ, xMix), Interpolate(bottomLeft.originalZ, bottomRight.originalZ, xMix), yMix);
                return point;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Linear blend: percentage 0 gives start and 1 gives end, and 0.25 between 10 and 20 gives
        /// 12.5.
        /// </summary>
        private static float Interpolate(float start, float end, double percentage)
        {
            return start + (float)((end - start) * percentage);
        }

        /// <summary>
        /// Bounds of the table values over the non-null vertices, starting from the Extent
        /// sentinels. When all Z values are equal, the height becomes twice that value (5 gives
        /// 10), and 200 when that is zero, so a flat table does not yield a zero height.
        /// </summary>
        private Extent GetOriginalExtents()
        {
            Extent extent = new Extent();

            for (int i = 0; i <= points.Length - 1; i += 1)
            {
                if (points[i] != null)
                {
                    if (points[i].originalX < extent.minX)
                        extent.minX = points[i].originalX;
                    if (points[i].originalX > extent.maxX)
                        extent.maxX = points[i].originalX;
                }

                if (points[i] != null)
                {
                    if (points[i].originalY < extent.minY)
                        extent.minY = points[i].originalY;
                    if (points[i].originalY > extent.maxY)
                        extent.maxY = points[i].originalY;
                }

                if (points[i] != null)
                {
                    if (points[i].originalZ < extent.minZ)
                        extent.minZ = points[i].originalZ;
                    if (points[i].originalZ > extent.maxZ)
                        extent.maxZ = points[i].originalZ;
                }
            }

            extent.width = extent.maxX - extent.minX;
            extent.breadth = extent.maxY - extent.minY;
            extent.height = extent.maxZ - extent.minZ <= 0 ? extent.maxZ * 2 : extent.maxZ - extent.minZ;
            if (extent.height == 0)
                extent.height = 200;

            return extent;
        }


        /// <summary>
        /// Same bounds as GetOriginalExtents, but over the current model coordinates x, y, z.
        /// UpdatePoints calls it on unscaled vertices and again after centring and scaling.
        /// </summary>
        private Extent GetExtents()
        {
            Extent extent = new Extent();

            for (int i = 0; i <= points.Length - 1; i += 1)
            {
                if (points[i] != null)
                {
                    if (points[i].x < extent.minX)
                        extent.minX = points[i].x;
                    if (points[i].x > extent.maxX)
                        extent.maxX = points[i].x;
                }

                if (points[i] != null)
                {
                    if (points[i].y < extent.minY)
                        extent.minY = points[i].y;
                    if (points[i].y > extent.maxY)
                        extent.maxY = points[i].y;
                }

                if (points[i] != null)
                {
                    if (points[i].z < extent.minZ)
                        extent.minZ = points[i].z;
                    if (points[i].z > extent.maxZ)
                        extent.maxZ = points[i].z;
                }
            }

            extent.width = extent.maxX - extent.minX;
            extent.breadth = extent.maxY - extent.minY;
            extent.height = extent.maxZ - extent.minZ <= 0 ? extent.maxZ * 2 : extent.maxZ - extent.minZ;
            if (extent.height == 0)
                extent.height = 200;

            return extent;
        }

        /// <summary>
        /// The axisPoints layout is fixed. Entries 0 to 3 are the floor corners, 4 to 7 are the top
        /// corners, and each following pair is a tick line starting at index 8, first for y, then
        /// x, then 11 z ticks. Label entries use the order y ticks, x ticks, z ticks, then the Y, X
        /// and Z titles. Other code locates groups from those counts. The arrays hold at least
        /// yRows + xCols + 11 + 3 labels and 8 + 2 × (rows + cols + 11) points, and grow here
        /// when a larger table needs more.
        /// </summary>
        private void CreateAxis(ref Extent extents, Extent extentValues, string XLabel, string YLabel, string ZLabel)
        {
            // Input0 gives the column breakpoints (X ticks) and Input1 the row breakpoints (Y
            // ticks). Example: 16 columns and 12 rows need 28 + 14 = 42 labels and 8 + 2 × 39 = 86
            // points.
            int breakpointCount = table.Input0.Length + table.Input1.Length;
            int labelCount = breakpointCount + 14;
            int pointCount = 8 + 2 * (breakpointCount + 11);
            if (axisLabels.Length < labelCount)
            {
                axisLabels = new string[labelCount];
                axisLabelPoints = new PointClass[labelCount];
                axisLabelAnchorPoints = new PointClass[labelCount];
            }
            if (axisPoints.Length < pointCount)
                axisPoints = new PointClass[pointCount];

            // Clearing leaves unused tail slots null. The rotate loops, GetAxisLines and
            // DrawAxisLabels skip null entries, so a smaller table after a larger one leaves no
            // stale ticks there.
            Array.Clear(axisPoints, 0, axisPoints.Length);
            Array.Clear(axisLabelPoints, 0, axisLabelPoints.Length);
            Array.Clear(axisLabelAnchorPoints, 0, axisLabelAnchorPoints.Length);
            Array.Clear(axisLabels, 0, axisLabels.Length);

            // Corners 0 to 3 go around the floor at minZ, and 4 to 7 sit above them at maxZ, which
            // UpdatePoints has lifted to 1.2 times the Z range for this call.
            axisPoints[0] = new PointClass(extents.minX, extents.minY, extents.minZ);
            axisPoints[1] = new PointClass(extents.minX, extents.maxY, extents.minZ);
            axisPoints[2] = new PointClass(extents.maxX, extents.maxY, extents.minZ);
            axisPoints[3] = new PointClass(extents.maxX, extents.minY, extents.minZ);

            axisPoints[4] = new PointClass(extents.minX, extents.minY, extents.maxZ);
            axisPoints[5] = new PointClass(extents.minX, extents.maxY, extents.maxZ);
            axisPoints[6] = new PointClass(extents.maxX, extents.maxY, extents.maxZ);
            axisPoints[7] = new PointClass(extents.maxX, extents.minY, extents.maxZ);

            // Must follow the corner setup, because CreateAxisEdge measures outward directions
            // from the floor diagonal 0 to 2. X ticks go on whichever X-parallel floor edge has
            // the larger average z after rotation, Y ticks likewise, and Z ticks on one of the
            // four vertical edges.
            AxisEdge xAxisEdge = GetForegroundEdge(axisPoints[0], axisPoints[3], axisPoints[1], axisPoints[2]);
            AxisEdge yAxisEdge = GetForegroundEdge(axisPoints[0], axisPoints[1], axisPoints[3], axisPoints[2]);
            AxisEdge zAxisEdge = GetForegroundEdge(axisPoints[0], axisPoints[4], axisPoints[1], axisPoints[5], axisPoints[2], axisPoints[6], axisPoints[3], axisPoints[7]);

            int index = 8;
            int labelIndex = 0;

            // Z tick labels step by a tenth of the Z range in table units, so the 11 labels run
            // from the minimum to the maximum value.
            double zstep = extentValues.height * 0.1;

            int ymin = (int)extentValues.minY;
            int xmin = (int)extentValues.minX;
            double zmin = extentValues.minZ;

            float[] xTableData = table.Input0.ToArray();
            float[] yTableData = table.Input1.ToArray();
            GetDisplayOutputArray();

            int currentY = (int)extents.minY;

            // One tick per row, placed at the scaled y of the row's first vertex (row × column
            // count). Its label is the row's table value truncated to an integer. The tick reaches
            // 1/30 of the scaled width outward from the chosen edge, and the label sits at 1/15.
            for (int i = 0; i <= yTableData.Length - 1; i++)
            {
                currentY = (int)points[i * xTableData.Length].y;

                axisPoints[index] = new PointClass(yAxisEdge.Start.x, currentY, extents.minZ);
                axisLabelAnchorPoints[labelIndex] = axisPoints[index];
                index++;

                axisPoints[index] = new PointClass(yAxisEdge.Start.x + yAxisEdge.OutwardX * extents.width / 30, currentY, extents.minZ);
                index++;

                axisLabelPoints[labelIndex] = new PointClass(yAxisEdge.Start.x + yAxisEdge.OutwardX * extents.width / 15, currentY, extents.minZ);
                ymin = (int)points[i * xTableData.Length].originalY;
                axisLabels[labelIndex] = ymin.ToString();
                labelIndex++;
            }

            int currentX = (int)extents.minX;
            // One tick per column, placed at the scaled x of the first row's vertex; its label is
            // the column's table value truncated to an integer.
            for (int i = 0; i <= xTableData.Length - 1; i++)
            {
                currentX = (int)points[i].x;
                axisPoints[index] = new PointClass(currentX, xAxisEdge.Start.y, extents.minZ);
                axisLabelAnchorPoints[labelIndex] = axisPoints[index];
                index++;

                axisPoints[index] = new PointClass(currentX, xAxisEdge.Start.y + xAxisEdge.OutwardY * extents.width / 30, extents.minZ);
                index++;

                xmin = (int)points[i].originalX;
                axisLabelPoints[labelIndex] = new PointClass(currentX, xAxisEdge.Start.y + xAxisEdge.OutwardY * extents.width / 15, extents.minZ);
                axisLabels[labelIndex] = xmin.ToString();
                labelIndex++;
            }

            // Z ticks climb in scaled units by a tenth of the scaled Z range, truncated to an
            // integer at each step, while the labels climb in table units. The top tick lands near
            // the surface's highest value, and the box rises 20 percent above it.
            double zaxis_meas = extents.height * 0.1;

            int ZMEAS = (int)extents.minZ;
            // The loop variable only counts: 30 to 40 gives the 11 Z ticks that the label layout
            // expects.
            for (int i = 30; i <= 40; i++)
            {
                axisPoints[index] = new PointClass(zAxisEdge.Start.x, zAxisEdge.Start.y, ZMEAS);
                axisLabelAnchorPoints[labelIndex] = axisPoints[index];
                index++;

                axisPoints[index] = new PointClass(zAxisEdge.Start.x + zAxisEdge.OutwardX * extents.width / 30, zAxisEdge.Start.y + zAxisEdge.OutwardY * extents.width / 30, ZMEAS);
                index++;

                axisLabelPoints[labelIndex] = new PointClass(zAxisEdge.Start.x + zAxisEdge.OutwardX * extents.width / 15, zAxisEdge.Start.y + zAxisEdge.OutwardY * extents.width / 15, ZMEAS);
                axisLabels[labelIndex] = FormatAxisNumber(zmin);
                labelIndex++;

                zmin += zstep;
                ZMEAS = (int)(ZMEAS + zaxis_meas);
            }

            // The three titles come last in Y, X, Z order, each anchored at the middle of its
            // edge. The X title sits a third of the width out and the others a seventh.
            axisLabelAnchorPoints[labelIndex] = new PointClass(yAxisEdge.Start.x, extents.minY + extents.breadth / 2, extents.minZ);
            axisLabelPoints[labelIndex] = new PointClass(yAxisEdge.Start.x + yAxisEdge.OutwardX * extents.width / 7, extents.minY + extents.breadth / 2, extents.minZ);
            axisLabels[labelIndex] = YLabel;
            labelIndex++;

            axisLabelAnchorPoints[labelIndex] = new PointClass(extents.minX + extents.width / 2, xAxisEdge.Start.y, extents.minZ);
            axisLabelPoints[labelIndex] = new PointClass(extents.minX + extents.width / 2, xAxisEdge.Start.y + xAxisEdge.OutwardY * extents.width / 3, extents.minZ);
            axisLabels[labelIndex] = XLabel;
            labelIndex++;

            axisLabelAnchorPoints[labelIndex] = new PointClass(zAxisEdge.Start.x, zAxisEdge.Start.y, extents.minZ + extents.height / 2);
            axisLabelPoints[labelIndex] = new PointClass(zAxisEdge.Start.x + zAxisEdge.OutwardX * extents.width / 7, zAxisEdge.Start.y + zAxisEdge.OutwardY * extents.width / 7, extents.minZ + extents.height / 2);
            axisLabels[labelIndex] = ZLabel;
            labelIndex++;
        }

        /// <summary>
        /// Reads the arguments as consecutive start/end pairs and returns the edge whose endpoints,
        /// rotated to the current view, have the largest average z; ties keep the first pair. The
        /// edge holds the unrotated endpoints, because all axis points are rotated together later.
        /// </summary>
        private AxisEdge GetForegroundEdge(params PointClass[] edgePoints)
        {
            AxisEdge foregroundEdge = null;
            float fartherness = float.MinValue;

            for (int i = 0; i < edgePoints.Length - 1; i += 2)
            {
                PointClass start = edgePoints[i];
                PointClass end = edgePoints[i + 1];
                PointClass rotatedStart = RotateForCurrentView(start);
                PointClass rotatedEnd = RotateForCurrentView(end);
                float edgeFartherness = (rotatedStart.z + rotatedEnd.z) / 2f;

                if (foregroundEdge == null || edgeFartherness > fartherness)
                {
                    fartherness = edgeFartherness;
                    foregroundEdge = CreateAxisEdge(start, end);
                }
            }

            return foregroundEdge;
        }

        /// <summary>
        /// Each outward component is the sign of the edge midpoint minus the floor centre. An edge
        /// at minX gets OutwardX -1, so its ticks grow away from the box, and an X-parallel edge
        /// gets OutwardX 0.
        /// </summary>
        private AxisEdge CreateAxisEdge(PointClass start, PointClass end)
        {
            float centerX = (axisPoints[0].x + axisPoints[2].x) / 2f;
            float centerY = (axisPoints[0].y + axisPoints[2].y) / 2f;
            float edgeCenterX = (start.x + end.x) / 2f;
            float edgeCenterY = (start.y + end.y) / 2f;

            return new AxisEdge
            {
                Start = start,
                End = end,
                OutwardX = GetDirectionFromCenter(edgeCenterX, centerX),
                OutwardY = GetDirectionFromCenter(edgeCenterY, centerY)
            };
        }

        private float GetDirectionFromCenter(float value, float center)
        {
            float direction = Math.Sign(value - center);
            return direction == 0 ? 0f : direction;
        }

        /// <summary>
        /// Applies the view angles in the same Z, Y, X order as UpdatePoints, so the depths
        /// compared here match those of the rotated axis.
        /// </summary>
        private PointClass RotateForCurrentView(PointClass point)
        {
            return point
                .Rotate(0, 0, (angleZ * Math.PI) / 180f)
                .Rotate(0, (angleY * Math.PI) / 180, 0)
                .Rotate((angleX * Math.PI) / 180, 0, 0);
        }

        /// <summary>
        /// Rebuilds the model. With force, or before initialization, it makes one vertex per cell
        /// from the table, with the row from Input1 and the column from Input0; otherwise it resets
        /// the existing vertices to their table values. It then colours by value, centres on the
        /// midpoints, scales Y and Z so their spans equal the X span, builds the axis, and rotates
        /// axis and vertices.
        /// </summary>
        public void UpdatePoints(bool force)
        {
            float x = 0, y = 0, z = 0;

            pointCount = 0;

            float[] xTableData = table.Input0.ToArray();
            float[] yTableData = table.Input1.ToArray();
            // Output must hold rows × columns values, read one row after another at index row ×
            // columns + column.
            float[] outputTableData = table.Output.ToArray();

            if (force || (!initialized))
            {
                points = new PointClass[yTableData.Length * xTableData.Length];

                for (int i = 0; i < yTableData.Length; i++)
                {
                    y = yTableData[i];
                    for (int j = 0; j < xTableData.Length; j++)
                    {
                        x = xTableData[j];

                        z = outputTableData[i * xTableData.Length + j];

                        points[pointCount] = new PointClass(x, y, z);
                        pointCount++;
                    }
                }
            }
            else
            {
                // Reset restores x, y, z from the original fields, so the later steps start again
                // from table units instead of compounding. This branch expects every slot to be
                // filled.
                for (int i = 0; i <= points.Length - 1; i += 1)
                {
                    points[i].Reset();
                }
            }

            yVec = new PointClass(0, 0, 1);
            // Computed on table-unit coordinates, so extentValues serves as the colour range and
            // as the Z tick label range.
            extentValues = GetExtents();

            for (int i = 0; i <= points.Length - 1; i += 1)
            {
                if (points[i] != null)
                {
                    // The colour follows originalZ within the table's Z range, so a cell keeps its
                    // colour under any rotation.
                    Color pointColor = Table2DColorScale.GetColor(points[i].originalZ, extentValues.minZ, extentValues.maxZ);
                    points[i].SetColor(pointColor);
                }
            }

            // The midpoints are truncated to integers before translating, so the model centre can
            // be off by less than one unit.
            double xMid = 0, yMid = 0, zMid = 0;
            xMid = ((extentValues.minX) + extentValues.maxX) / 2;
            yMid = ((extentValues.minY) + extentValues.maxY) / 2;
            zMid = ((extentValues.minZ) + extentValues.maxZ) / 2;

            for (int i = 0; i <= points.Length - 1; i += 1)
            {
                if (points[i] != null)
                {
                    points[i] = points[i].Translate(-((int)xMid), -((int)yMid), -((int)zMid));
                    // The ratios make every axis as long as X. Example: X from 500 to 6000 (width
                    // 5500) and Y from 0 to 100 give Y a factor of 55, and a Z range of 10 gives Z
                    // a factor of 550. Scale also truncates each coordinate to a whole number.
                    points[i] = points[i].Scale(1, extentValues.width / extentValues.breadth, extentValues.width / extentValues.height);
                }
            }

            // yVec gets the same scale, so its z becomes the integer part of width/height;
            // RotatePoints turns it with the vertices.
            yVec = yVec.Scale(1, extentValues.width / extentValues.breadth, extentValues.width / extentValues.height);

            extents = GetExtents();

            // maxZ is lifted to 1.2 times the Z range above the floor only while CreateAxis runs,
            // giving the box headroom over the surface. It is then restored for other uses of
            // extents.
            double term = extents.maxZ;
            extents.maxZ = (int)(extents.minZ + extents.height * 1.2);
            CreateAxis(ref extents, extentValues, FuelRatioDisplayService.FormatLabelText(table.Input0Name), FuelRatioDisplayService.FormatLabelText(table.Input1Name), FuelRatioDisplayService.FormatLabelText(table.OutputName));
            extents.maxZ = (int)term;


            // Axis and vertices get the same three rotations in the same order, so they stay
            // aligned; another order would give a different view.
            RotateAxis(0, 0, angleZ);
            RotateAxis(0, angleY, 0);
            RotateAxis(angleX, 0, 0);

            RotatePoints(0, 0, angleZ);
            RotatePoints(0, angleY, 0);
            RotatePoints(angleX, 0, 0);
        }

        /// <summary>
        /// Output values passed through GetDisplayOutputValue; returns an empty array when no table
        /// is set.
        /// </summary>
        private float[] GetDisplayOutputArray()
        {
            if (table == null)
                return new float[0];

            float[] displayOutputValues = new float[table.Output.Length];
            for (int index = 0; index < displayOutputValues.Length; index++)
            {
                displayOutputValues[index] = GetDisplayOutputValue(table.Output[index]);
            }

            return displayOutputValues;
        }

        /// <summary>
        /// Converts through the provider's label text: the value is formatted with up to four
        /// decimals and the label is parsed back to a float. Without a provider, or when the label
        /// does not parse, the raw value is returned.
        /// </summary>
        private float GetDisplayOutputValue(float rawValue)
        {
            if (OutputMeasurementUnitDataProvider != null &&
                float.TryParse(((ILabelProvider)OutputMeasurementUnitDataProvider).GetLabel("{0:0.####}", rawValue), out var displayValue))
            {
                return displayValue;
            }

            return rawValue;
        }

        /// <summary>
        /// Up to three decimals with no trailing zeros: 12.5 shows as 12.5, and 1.23456 as 1.235.
        /// </summary>
        private string FormatOutputValue(float displayValue)
        {
            return displayValue.ToString("0.###");
        }

        /// <summary>
        /// Uses fewer decimals for larger magnitudes so Z labels stay short: 123.4 gives 123, 12.34
        /// gives 12.3, and 1.234 gives 1.23.
        /// </summary>
        private string FormatAxisNumber(double value)
        {
            double absoluteValue = Math.Abs(value);
            if (absoluteValue >= 100)
                return value.ToString("0");
            if (absoluteValue >= 10)
                return value.ToString("0.#");

            return value.ToString("0.##");
        }

        /// <summary>
        /// The angles are absolute: UpdatePoints(false) resets the vertices to table values and
        /// applies the new angles from scratch. It does not repaint, so callers must invalidate.
        /// </summary>
        public void Set_viewport_angle(double angleX, double angleY, double angleZ)
        {
            this.angleX = angleX;
            this.angleY = angleY;
            this.angleZ = angleZ;
            UpdatePoints(false);
        }

        /// <summary>
        /// Converts degrees to radians and rotates every non-null axis point, label point and label
        /// anchor, keeping the axis layout in step with the vertices.
        /// </summary>
        private void RotateAxis(double xRot, double yRot, double zRot)
        {
            xRot = (xRot * Math.PI) / 180f;
            yRot = (yRot * Math.PI) / 180f;
            zRot = (zRot * Math.PI) / 180f;

            for (int i = 0; i <= axisPoints.Length - 1; i += 1)
            {
                if (axisPoints[i] != null)
                    axisPoints[i] = axisPoints[i].Rotate(xRot, yRot, zRot);
            }

            for (int i = 0; i <= axisLabelPoints.Length - 1; i += 1)
            {
                if (axisLabelPoints[i] != null)
                    axisLabelPoints[i] = axisLabelPoints[i].Rotate(xRot, yRot, zRot);
            }

            for (int i = 0; i <= axisLabelAnchorPoints.Length - 1; i += 1)
            {
                if (axisLabelAnchorPoints[i] != null)
                    axisLabelAnchorPoints[i] = axisLabelAnchorPoints[i].Rotate(xRot, yRot, zRot);
            }
        }
        /// <summary>
        /// Rotates the vertices and yVec by the given degrees; UpdatePoints calls it once per axis.
        /// </summary>
        private void RotatePoints(double xRot, double yRot, double zRot)
        {
            xRot = (xRot * Math.PI) / 180f;
            yRot = (yRot * Math.PI) / 180f;
            zRot = (zRot * Math.PI) / 180f;

            for (int i = 0; i <= points.Length - 1; i += 1)
            {
                if (points[i] != null)
                    points[i] = points[i].Rotate(xRot, yRot, zRot);
            }

            yVec = yVec.Rotate(xRot, yRot, zRot);
        }

        /// <summary>
        /// Adds the deltas to the current angles and wraps them into 0 to under 360: 350 plus 20
        /// becomes 10, and 5 minus 15 becomes 350. It then applies the angles and rebuilds with
        /// force.
        /// </summary>
        public void Rotate(double xRot, double yRot, double zRot)
        {
            angleX += xRot;
            angleY += yRot;
            angleZ += zRot;

            angleX = angleX < 0 ? 360 + angleX : angleX;
            angleY = angleY < 0 ? 360 + angleY : angleY;
            angleZ = angleZ < 0 ? 360 + angleZ : angleZ;

            angleX = angleX % 360;
            angleY = angleY % 360;
            angleZ = angleZ % 360;

            Set_viewport_angle(angleX, angleY, angleZ);

            // This forced rebuild replaces the vertices that Set_viewport_angle has just produced,
            // so one rotation runs both passes.
            UpdatePoints(true);
        }

        /// <summary>
        /// Converts a wheel delta into notches of the system scroll delta and zooms about
        /// focusPoint by 1.12 per notch. Does nothing before initialization or for a zero delta.
        /// </summary>
        public void ZoomByWheelDelta(int delta, Point focusPoint)
        {
            if (!initialized || viewport == null || delta == 0)
                return;

            // With the usual scroll delta of 120, a delta of 240 is two notches and -120 is minus
            // one.
            double notches = delta / (double)SystemInformation.MouseWheelScrollDelta;
            double factor = Math.Pow(MouseWheelZoomStep, notches);
            viewport.ZoomAt(focusPoint, factor);
            Invalidate();
        }

        private void TranslatePoints(double xRot, double yRot, double zRot)
        {
            xRot = (xRot * Math.PI) / 180f;
            yRot = (yRot * Math.PI) / 180f;
            zRot = (zRot * Math.PI) / 180f;

            for (int i = 0; i <= points.Length - 1; i += 1)
            {
                if (points[i] != null)
                    points[i] = points[i].Translate((int)xRot, (int)yRot, (int)zRot);
            }
        }

        /// <summary>
        /// Draws a line between two axisPoints entries in the default mesh colour; both entries
        /// must be non-null.
        /// </summary>
        private void DrawAxisSegment(int startIndex, int endIndex)
        {
            PointClass start = axisPoints[startIndex];
            PointClass end = axisPoints[endIndex];
            viewport.DrawLine((int)start.x, (int)start.y, (int)start.z, (int)end.x, (int)end.y, (int)end.z);
        }

        /// <summary>
        /// With front other than -1, draws only edges 1-5, 5-6 and 6-7. Otherwise it draws the
        /// floor loop, edges 2-6 and 3-7, every tick pair from index 8, and all labels. A Y or X
        /// tick label turns red when its integer value equals the original Y or X of the vertex at
        /// the live cursor's cell. Tick labels are read with int.Parse, which relies on the integer
        /// text CreateAxis writes.
        /// </summary>
        private void DrawAxis(int front)
        {
            if (front != -1)
            {
                DrawAxisSegment(1, 5);
                DrawAxisSegment(5, 6);
                DrawAxisSegment(6, 7);
                return;
            }

            int i;
            for (i = 0; i <= 2; i++)
            {
                DrawAxisSegment(i, i + 1);
            }
            // After the loop i is 3, so this closes the floor with edge 3 to 0.
            DrawAxisSegment(i, 0);
            DrawAxisSegment(2, 6);
            DrawAxisSegment(3, 7);

            for (i = 8; i <= axisPoints.Length - 1; i += 2)
            {
                DrawAxisSegment(i, i + 1);
            }

            PointClass cursorPoint = GetPoint((int)cursorX, (int)cursorY);
            float[] xTableData = table.Input0.ToArray();
            float[] yTableData = table.Input1.ToArray();

            for (i = 0; i <= axisLabelPoints.Length - 1; i++)
            {
                if (axisLabelPoints[i] == null)
                    continue;

                Color labelColor = Color.Black;
                if (i < yTableData.Length && int.Parse(axisLabels[i]) == cursorPoint.originalY)
                    labelColor = Color.Red;
                if (i >= yTableData.Length && i < yTableData.Length + xTableData.Length && int.Parse(axisLabels[i]) == cursorPoint.originalX)
                    labelColor = Color.Red;

                viewport.DrawString(axisLabels[i], axisLabelPoints[i], 0, 0, 9, labelColor, Color.Empty);
            }
        }

        /// <summary>
        /// Adds one muted axis line when both indices are in range and both points exist; its depth
        /// is the midpoint z used by the painter's sort.
        /// </summary>
        private void AddAxisLine(List<AxisLine> axisLines, int startIndex, int endIndex)
        {
            if (startIndex >= axisPoints.Length || endIndex >= axisPoints.Length)
                return;

            PointClass start = axisPoints[startIndex];
            PointClass end = axisPoints[endIndex];
            if (start == null || end == null)
                return;

            axisLines.Add(new AxisLine
            {
                Start = start,
                End = end,
                Depth = (start.z + end.z) / 2f,
                Color = Theme.ThreeDGraphAxisMuted,
                Width = 1f
            });
        }

        /// <summary>
        /// Keeps the floor loop, the verticals 1-5, 2-6 and 3-7, and the top edges 5-6 and 6-7,
        /// then adds every tick pair from index 8.
        /// </summary>
        private List<AxisLine> GetAxisLines()
        {
            List<AxisLine> axisLines = new List<AxisLine>();

            AddAxisLine(axisLines, 0, 1);
            AddAxisLine(axisLines, 1, 2);
            AddAxisLine(axisLines, 2, 3);
            AddAxisLine(axisLines, 3, 0);
            AddAxisLine(axisLines, 1, 5);
            AddAxisLine(axisLines, 2, 6);
            AddAxisLine(axisLines, 3, 7);
            AddAxisLine(axisLines, 5, 6);
            AddAxisLine(axisLines, 6, 7);

            // Stopping below Length - 1 keeps i + 1 in range; unused tail pairs are null and
            // skipped by AddAxisLine.
            for (int i = 8; i < axisPoints.Length - 1; i += 2)
            {
                AddAxisLine(axisLines, i, i + 1);
            }

            return axisLines;
        }

        /// <summary>
        /// Grid lines get a depth 0.01 above their midpoint, so after the ascending sort a line
        /// comes after a cell of the same depth and is drawn over it.
        /// </summary>
        private void AddSurfaceLine(List<SceneItem> sceneItems, PointClass start, PointClass end)
        {
            if (start == null || end == null)
                return;

            sceneItems.Add(new SceneItem
            {
                AxisLine = new AxisLine
                {
                    Start = start,
                    End = end,
                    Depth = (start.z + end.z) / 2f + 0.01f,
                    Color = Theme.ThreeDGraphMeshLine,
                    Width = 0.8f
                },
                Depth = (start.z + end.z) / 2f + 0.01f
            });
        }

        /// <summary>
        /// Adds a line between neighbours along each row, then along each column. Three columns and
        /// two rows give 2 × 2 + 3 × 1 = 7 lines.
        /// </summary>
        private void AddSurfaceGridLines(List<SceneItem> sceneItems, int columnCount, int rowCount)
        {
            if (points == null || columnCount <= 0 || rowCount <= 0)
                return;

            for (int y = 0; y < rowCount; y++)
            {
                for (int x = 0; x < columnCount - 1; x++)
                {
                    AddSurfaceLine(sceneItems, GetGraphPoint(x, y, columnCount), GetGraphPoint(x + 1, y, columnCount));
                }
            }

            for (int x = 0; x < columnCount; x++)
            {
                for (int y = 0; y < rowCount - 1; y++)
                {
                    AddSurfaceLine(sceneItems, GetGraphPoint(x, y, columnCount), GetGraphPoint(x, y + 1, columnCount));
                }
            }
        }

        /// <summary>
        /// Places tick and title labels without overlap. Priority labels are drawn first and
        /// unconditionally. The rest must pass the per-axis thinning step, must not repeat text
        /// within their axis, and must not overlap anything already drawn.
        /// </summary>
        private void DrawAxisLabels()
        {
            float[] xTableData = table.Input0.ToArray();
            float[] yTableData = table.Input1.ToArray();
            int yCount = yTableData.Length;
            int xCount = xTableData.Length;
            int zStart = yCount + xCount;
            int zCount = 11;
            int titleStart = zStart + zCount;
            // X allows one label per 52 pixels of width, and Y and Z one per 36 pixels of height,
            // with at least two slots. Example: a width of 520 gives 10 slots, so 16 X labels get
            // a step of 2.
            int xStep = Math.Max(1, (int)Math.Ceiling(xCount / Math.Max(2d, Width / 52d)));
            int yStep = Math.Max(1, (int)Math.Ceiling(yCount / Math.Max(2d, Height / 36d)));
            int zStep = Math.Max(1, (int)Math.Ceiling(zCount / Math.Max(2d, Height / 36d)));
            List<int> visibleLabels = new List<int>();

            for (int index = 0; index < axisLabelPoints.Length; index++)
            {
                if (axisLabelPoints[index] == null || string.IsNullOrWhiteSpace(axisLabels[index]))
                    continue;

                visibleLabels.Add(index);
            }

            List<RectangleF> drawnBounds = new List<RectangleF>();
            HashSet<string> drawnTextByGroup = new HashSet<string>();
            // Priority labels go first so they claim space; their bounds are recorded and later
            // labels avoid them.
            foreach (int index in visibleLabels.Where(index => IsPriorityAxisLabel(index, xCount, yCount, zStart, zCount, titleStart)))
            {
                DrawAxisLabelIfRoom(index, xCount, yCount, zStart, zCount, titleStart, drawnBounds, drawnTextByGroup, true, xStep, yStep, zStep);
            }

            foreach (int index in visibleLabels.Where(index => !IsPriorityAxisLabel(index, xCount, yCount, zStart, zCount, titleStart)))
            {
                DrawAxisLabelIfRoom(index, xCount, yCount, zStart, zCount, titleStart, drawnBounds, drawnTextByGroup, false, xStep, yStep, zStep);
            }
        }

        /// <summary>
        /// Priority labels are the titles, the first and last tick on each axis, and, for Y and X,
        /// the ticks at the rounded live cursor and at the selected cell, clamped into the axis.
        /// Interior Z ticks are not priority.
        /// </summary>
        private bool IsPriorityAxisLabel(int index, int xCount, int yCount, int zStart, int zCount, int titleStart)
        {
            if (index >= titleStart)
                return true;

            if (index < yCount)
            {
                return index == 0 ||
                    index == yCount - 1 ||
                    index == Math.Max(0, Math.Min(yCount - 1, (int)Math.Round(cursorY))) ||
                    index == Math.Max(0, Math.Min(yCount - 1, SelCursorY));
            }

            if (index < yCount + xCount)
            {
                int xIndex = index - yCount;
                return xIndex == 0 ||
                    xIndex == xCount - 1 ||
                    xIndex == Math.Max(0, Math.Min(xCount - 1, (int)Math.Round(cursorX))) ||
                    xIndex == Math.Max(0, Math.Min(xCount - 1, SelCursorX));
            }

            if (index >= zStart && index < zStart + zCount)
            {
                int zIndex = index - zStart;
                return zIndex == 0 || zIndex == zCount - 1;
            }

            return false;
        }

        /// <summary>
        /// Thins non-priority ticks by keeping every step-th index within each axis; indexes past
        /// the Z ticks, which are the titles, always pass.
        /// </summary>
        private bool ShouldDrawNonPriorityAxisLabel(int index, int xCount, int yCount, int zStart, int zCount,
            int xStep, int yStep, int zStep)
        {
            if (index < yCount)
                return index % yStep == 0;

            if (index < yCount + xCount)
                return (index - yCount) % xStep == 0;

            return index < zStart || index >= zStart + zCount || (index - zStart) % zStep == 0;
        }

        /// <summary>
        /// Draws one label unless it is filtered out. A non-priority label is skipped when thinned,
        /// when its text was already drawn on the same axis, or when its bounds, grown by 3 by 2
        /// pixels, touch a drawn label. Each drawn label records its grown bounds and its
        /// axis-and-text key.
        /// </summary>
        private void DrawAxisLabelIfRoom(int index, int xCount, int yCount, int zStart, int zCount, int titleStart,
            List<RectangleF> drawnBounds, HashSet<string> drawnTextByGroup, bool priority, int xStep, int yStep, int zStep)
        {
            if (!priority && !ShouldDrawNonPriorityAxisLabel(index, xCount, yCount, zStart, zCount, xStep, yStep, zStep))
                return;

            string text = axisLabels[index];
            string groupAndText = GetAxisLabelGroup(index, xCount, yCount, zStart, zCount, titleStart) + ":" + text;
            if (!priority && drawnTextByGroup.Contains(groupAndText))
                return;

            bool isAxisTitle = index >= titleStart;
            Color? highlightColor = GetAxisLabelHighlightColor(index, xCount, yCount);
            bool isHighlighted = highlightColor.HasValue;
            Color color = highlightColor ?? (isAxisTitle ? Theme.TextPrimary : Theme.ThreeDGraphAxisText);
            Color backColor = isHighlighted ? Theme.TwoDReadoutBack : Color.Empty;
            float fontSize = isAxisTitle ? 8.5f : 7.25f;
            FontStyle style = isAxisTitle || isHighlighted ? FontStyle.Bold : FontStyle.Regular;
            PointF offset = GetAxisLabelOffset(index, xCount, yCount, zStart, zCount, titleStart);
            RectangleF bounds = GetAxisLabelBounds(text, axisLabelPoints[index], offset, fontSize, style, backColor != Color.Empty);
            RectangleF collisionBounds = RectangleF.Inflate(bounds, 3, 2);

            if (!priority && drawnBounds.Any(boundsSoFar => boundsSoFar.IntersectsWith(collisionBounds)))
                return;

            DrawAxisLabel(text, axisLabelPoints[index], offset, fontSize, style, color, backColor);
            drawnBounds.Add(collisionBounds);
            drawnTextByGroup.Add(groupAndText);
        }

        /// <summary>
        /// The selected-cell colour wins over the live-cursor colour when both match the same tick.
        /// Z ticks and titles return null and use the plain text colour.
        /// </summary>
        private Color? GetAxisLabelHighlightColor(int index, int xCount, int yCount)
        {
            if (index < yCount)
            {
                int yIndex = Math.Max(0, Math.Min(yCount - 1, (int)Math.Round(cursorY)));
                if (index == SelCursorY)
                    return Theme.ThreeDGraphSelectedCursor;
                if (index == yIndex)
                    return Theme.ThreeDGraphCurrentCursor;
            }

            if (index < yCount + xCount)
            {
                int xIndex = index - yCount;
                int lineXIndex = Math.Max(0, Math.Min(xCount - 1, (int)Math.Round(cursorX)));
                if (xIndex == SelCursorX)
                    return Theme.ThreeDGraphSelectedCursor;
                if (xIndex == lineXIndex)
                    return Theme.ThreeDGraphCurrentCursor;
            }

            return null;
        }

        /// <summary>
        /// Axis key for the duplicate-text check: Y, X, Z, or T for titles.
        /// </summary>
        private string GetAxisLabelGroup(int index, int xCount, int yCount, int zStart, int zCount, int titleStart)
        {
            if (index < yCount)
                return "Y";
            if (index < yCount + xCount)
                return "X";
            if (index >= zStart && index < zStart + zCount)
                return "Z";
            return "T";
        }

        /// <summary>
        /// Prefers the screen-space direction from a label's anchor to its label point, and falls
        /// back to fixed pixel nudges by axis when that direction is empty.
        /// </summary>
        private PointF GetAxisLabelOffset(int index, int xCount, int yCount, int zStart, int zCount, int titleStart)
        {
            PointF outwardOffset = GetAxisLabelOutwardOffset(index, titleStart);
            if (!outwardOffset.IsEmpty)
                return outwardOffset;

            if (index < yCount)
                return new PointF(-8, 0);
            if (index < yCount + xCount)
                return new PointF(0, 8);
            if (index >= zStart && index < zStart + zCount)
                return new PointF(16, 0);
            return new PointF(24, 0);
        }

        /// <summary>
        /// Projects the anchor and the label point to pixels and returns their unit direction times
        /// 7 pixels, or 12 for titles. Example: an anchor at 100,100 and a label point at 103,104
        /// give length 5 and offset 4.2, 5.6. Points under 0.1 pixel apart return empty, so the
        /// caller uses a fixed offset.
        /// </summary>
        private PointF GetAxisLabelOutwardOffset(int index, int titleStart)
        {
            if (index < 0 || index >= axisLabelAnchorPoints.Length || axisLabelAnchorPoints[index] == null || axisLabelPoints[index] == null)
                return PointF.Empty;

            PointClass anchor = viewport.Transform((int)axisLabelAnchorPoints[index].x, (int)axisLabelAnchorPoints[index].y, (int)axisLabelAnchorPoints[index].z);
            PointClass label = viewport.Transform((int)axisLabelPoints[index].x, (int)axisLabelPoints[index].y, (int)axisLabelPoints[index].z);
            float deltaX = label.x - anchor.x;
            float deltaY = label.y - anchor.y;
            double length = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);

            if (length < 0.1)
                return PointF.Empty;

            float distance = index >= titleStart ? 12f : 7f;
            return new PointF((float)(deltaX / length * distance), (float)(deltaY / length * distance));
        }

        /// <summary>
        /// Must match the rectangle DrawAxisLabel fills: text centred horizontally on the projected
        /// point plus the offset, with its top at the point's y, and 6 by 4 pixels of padding when
        /// a background is drawn.
        /// </summary>
        private RectangleF GetAxisLabelBounds(string text, PointClass point, PointF offset, float fontSize, FontStyle style, bool hasBackColor)
        {
            PointClass transformedPoint = viewport.Transform((int)point.x, (int)point.y, (int)point.z);
            using (Font font = Theme.UiFont(fontSize, style))
            {
                SizeF size = viewport.g.MeasureString(text, font);
                float padX = hasBackColor ? 6 : 0;
                float padY = hasBackColor ? 4 : 0;
                return new RectangleF((float)transformedPoint.x - size.Width / 2 + offset.X, (float)transformedPoint.y + offset.Y, size.Width + padX, size.Height + padY);
            }
        }

        /// <summary>
        /// Highlighted labels get a filled, bordered box with the text inset by 3 and 2 pixels;
        /// other labels draw text alone.
        /// </summary>
        private void DrawAxisLabel(string text, PointClass point, PointF offset, float fontSize, FontStyle style, Color color, Color backColor)
        {
            PointClass transformedPoint = viewport.Transform((int)point.x, (int)point.y, (int)point.z);
            using (Font font = Theme.UiFont(fontSize, style))
            using (SolidBrush brush = new SolidBrush(color))
            {
                SizeF size = viewport.g.MeasureString(text, font);
                RectangleF bounds = new RectangleF((float)transformedPoint.x - size.Width / 2 + offset.X, (float)transformedPoint.y + offset.Y, size.Width + (backColor == Color.Empty ? 0 : 6), size.Height + (backColor == Color.Empty ? 0 : 4));
                if (backColor != Color.Empty)
                {
                    using (SolidBrush backBrush = new SolidBrush(backColor))
                    using (Pen borderPen = new Pen(Theme.TwoDReadoutBorder))
                    {
                        viewport.g.FillRectangle(backBrush, bounds);
                        viewport.g.DrawRectangle(borderPen, Rectangle.Round(bounds));
                    }
                }
                viewport.g.DrawString(text, font, brush, bounds.Left + (backColor == Color.Empty ? 0 : 3), bounds.Top + (backColor == Color.Empty ? 0 : 2));
            }
        }

        #region Graph
        /// <summary>
        /// Painter's algorithm: surface cells, axis lines and grid lines become scene items with a
        /// depth, are sorted by ascending depth, and are drawn in that order, so later items paint
        /// over earlier ones. In wireframe mode the cells are sorted but not filled.
        /// </summary>
        private void DrawGraph(bool wireFrame)
        {
            float[] xTableData = table.Input0.ToArray();
            float[] yTableData = table.Input1.ToArray();
            int columnCount = xTableData.Length;
            int rowCount = yTableData.Length;
            List<MeshCell> meshCells = new List<MeshCell>();

            for (int i = 0; i <= rowCount - 2; i++)
            {
                for (int j = 0; j <= columnCount - 2; j++)
                {
                    PointClass topLeft = GetGraphPoint(j, i, columnCount);
                    PointClass topRight = GetGraphPoint(j + 1, i, columnCount);
                    PointClass bottomLeft = GetGraphPoint(j, i + 1, columnCount);
                    PointClass bottomRight = GetGraphPoint(j + 1, i + 1, columnCount);

                    if (topLeft == null || topRight == null || bottomLeft == null || bottomRight == null)
                        continue;

                    // Cell depth is the mean rotated z of its four corners.
                    float depth = (topLeft.z + topRight.z + bottomLeft.z + bottomRight.z) / 4;
                    meshCells.Add(new MeshCell
                    {
                        TopLeft = topLeft,
                        TopRight = topRight,
                        BottomLeft = bottomLeft,
                        BottomRight = bottomRight,
                        Depth = depth
                    });
                }
            }

            List<SceneItem> sceneItems = new List<SceneItem>();
            foreach (MeshCell meshCell in meshCells)
            {
                sceneItems.Add(new SceneItem
                {
                    MeshCell = meshCell,
                    Depth = meshCell.Depth
                });
            }

            foreach (AxisLine axisLine in GetAxisLines())
            {
                sceneItems.Add(new SceneItem
                {
                    AxisLine = axisLine,
                    Depth = axisLine.Depth
                });
            }

            AddSurfaceGridLines(sceneItems, columnCount, rowCount);

            // List.Sort is not stable, so the order of items with equal depth is not fixed; the
            // 0.01 bias on grid lines keeps them apart from cells.
            sceneItems.Sort(delegate (SceneItem item1, SceneItem item2)
            {
                return item1.Depth.CompareTo(item2.Depth);
            });

            foreach (SceneItem sceneItem in sceneItems)
            {
                if (sceneItem.AxisLine != null)
                {
                    AxisLine axisLine = sceneItem.AxisLine;
                    viewport.DrawLine((int)axisLine.Start.x, (int)axisLine.Start.y, (int)axisLine.Start.z, (int)axisLine.End.x, (int)axisLine.End.y, (int)axisLine.End.z, axisLine.Color, axisLine.Width);
                    continue;
                }

                MeshCell meshCell = sceneItem.MeshCell;
                if (meshCell != null && !wireFrame)
                {
                    viewport.DrawGradientFillQuad(meshCell.TopLeft, meshCell.TopRight, meshCell.BottomRight, meshCell.BottomLeft);
                }
            }
        }

        /// <summary>
        /// Direct row-major lookup with no range check; callers stay within columnCount × rowCount.
        /// </summary>
        private PointClass GetGraphPoint(int x, int y, int columnCount)
        {
            return points[(y * columnCount) + x];
        }

        /// <summary>
        /// Selects the vertex whose projected position is nearest a client point within maxDistance
        /// pixels. Distances are compared squared (28 pixels gives 784), and &lt;= lets a later
        /// vertex at the same distance win. Index 37 with 10 columns selects column 7, row 3.
        /// Returns false and leaves the selection unchanged when no vertex is close enough.
        /// </summary>
        public bool SelectNearestVertex(Point clientPoint, int maxDistance = 28)
        {
            if (!initialized || table == null || points == null || viewport == null || table.Cols <= 0)
                return false;

            int selectedIndex = -1;
            double bestDistance = maxDistance * maxDistance;

            for (int index = 0; index < points.Length; index++)
            {
                PointClass point = points[index];
                if (point == null)
                    continue;

                PointClass screenPoint = viewport.Transform((int)point.x, (int)point.y, (int)point.z);
                double deltaX = screenPoint.x - clientPoint.X;
                double deltaY = screenPoint.y - clientPoint.Y;
                double distance = deltaX * deltaX + deltaY * deltaY;
                if (distance <= bestDistance)
                {
                    bestDistance = distance;
                    selectedIndex = index;
                }
            }

            if (selectedIndex < 0)
                return false;

            SelCursorX = selectedIndex % table.Cols;
            SelCursorY = selectedIndex / table.Cols;
            Invalidate();
            return true;
        }

        /// <summary>
        /// Live-cursor form: fractional cell coordinates are interpolated by GetPoint(double,
        /// double), so the marker can sit between vertices.
        /// </summary>
        private void DrawCursor(Brush brush, double x, double y, List<RectangleF> occupiedLabels)
        {
            double width = 10;
            double height = 10;

            PointClass point = GetPoint(x, y);

            viewport.DrawCursor(ref brush, point, ref width, ref height, occupiedLabels);
        }

        /// <summary>
        /// Selected-cell form: integer coordinates pick the exact vertex, and out-of-range ones
        /// give null, so nothing is drawn.
        /// </summary>
        private void DrawCursor(Brush brush, int x, int y, List<RectangleF> occupiedLabels)
        {
            double width = 10;
            double height = 10;

            PointClass point = GetPoint(x, y);

            viewport.DrawCursor(ref brush, point, ref width, ref height, occupiedLabels);
        }

        /// <summary>
        /// Draws a boxed readout: background, border and a 3-pixel accent bar on the left edge. A
        /// title and three value lines follow at 4, 22, 36 and 50 pixels from the top, each cut
        /// with an ellipsis when too wide.
        /// </summary>
        private void DrawReadoutChip(Graphics g, string title, string xText, string yText, string zText, Rectangle bounds, Color accent)
        {
            using (SolidBrush backBrush = new SolidBrush(Theme.TwoDReadoutBack))
            using (Pen borderPen = new Pen(Theme.TwoDReadoutBorder))
            using (Pen accentPen = new Pen(accent, 3))
            using (Font titleFont = Theme.UiBoldFont(8))
            using (Font valueFont = Theme.MonoFont(8, FontStyle.Regular))
            {
                g.FillRectangle(backBrush, bounds);
                g.DrawRectangle(borderPen, bounds);
                g.DrawLine(accentPen, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom);
                TextRenderer.DrawText(g, title, titleFont, new Rectangle(bounds.Left + 8, bounds.Top + 4, bounds.Width - 12, 16), Theme.TextPrimary, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                TextRenderer.DrawText(g, xText, valueFont, new Rectangle(bounds.Left + 8, bounds.Top + 22, bounds.Width - 12, 14), Theme.TextSecondary, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                TextRenderer.DrawText(g, yText, valueFont, new Rectangle(bounds.Left + 8, bounds.Top + 36, bounds.Width - 12, 14), Theme.TextSecondary, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                TextRenderer.DrawText(g, zText, valueFont, new Rectangle(bounds.Left + 8, bounds.Top + 50, bounds.Width - 12, 14), Theme.TextPrimary, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }


        /// <summary>
        /// Paints only after initialization, in a fixed order: background, depth-sorted surface and
        /// axis lines, axis labels, the two cursor markers, then the Live and Selected readout
        /// chips on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (initialized)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                // The viewport draws on this paint's Graphics, which is valid only during this
                // call.
                viewport.g = e.Graphics;
                viewport.Clear();

                DrawGraph(Wireframe);
                DrawAxisLabels();

                // Each chip is at most 210 pixels wide and a third of the control. The selected
                // chip is right-aligned but never starts left of 8 pixels.
                int chipWidth = Math.Min(210, Width / 3);
                Rectangle liveChip = new Rectangle(8, 8, chipWidth, 70);
                Rectangle selectedChip = new Rectangle(Math.Max(8, Width - chipWidth - 8), 8, chipWidth, 70);
                using (Brush curCurBrush = new SolidBrush(Theme.ThreeDGraphCurrentCursor))
                using (Brush selCurBrush = new SolidBrush(Theme.ThreeDGraphSelectedCursor))
                {
                    // The chip rectangles seed the occupied list so cursor value labels are pushed
                    // below them. The live cursor's label is added too, so the selected cursor's
                    // label avoids it.
                    List<RectangleF> occupiedCursorLabels = new List<RectangleF> { liveChip, selectedChip };
                    DrawCursor(curCurBrush, cursorX, cursorY, occupiedCursorLabels);
                    DrawCursor(selCurBrush, SelCursorX, SelCursorY, occupiedCursorLabels);
                }

                string input0Label = FuelRatioDisplayService.FormatLabelText(Table.Input0DataLink.Name);
                string input1Label = FuelRatioDisplayService.FormatLabelText(Table.Input1DataLink.Name);
                string outputLabel = FuelRatioDisplayService.FormatLabelText(Table.OutputDataLink.Name);

                // The live readout shows the data-link input values and the interpolated originalZ
                // at the live cursor, or 0 when no point is found.
                float live0 = Table.Input0DataLink.Value;
                float live1 = Table.Input1DataLink.Value;
                float liveOut = GetPoint(cursorX, cursorY)?.originalZ ?? 0;
                string occCellInput0 = input0Label + ": " + live0.ToString();
                string occCellInput1 = input1Label + ": " + live1.ToString();
                string occCellOut = outputLabel + ": " + FormatOutputValue(liveOut);

                // The selected readout reads table values directly, with the output passed through
                // the display conversion; SelCursorX and SelCursorY must be valid indexes here.
                float selected0 = Table.Input0[SelCursorX];
                float selected1 = Table.Input1[SelCursorY];
                float selectedOut = GetDisplayOutputValue(Table.Output[(SelCursorY * Table.Cols) + SelCursorX]);
                string selCellInput0 = input0Label + ": " + selected0.ToString();
                string selCellInput1 = input1Label + ": " + selected1.ToString();
                string selCellOut = outputLabel + ": " + FormatOutputValue(selectedOut);

                DrawReadoutChip(e.Graphics, "Live", occCellInput0, occCellInput1, occCellOut, liveChip, Theme.ThreeDGraphCurrentCursor);
                DrawReadoutChip(e.Graphics, "Selected", selCellInput0, selCellInput1, selCellOut, selectedChip, Theme.ThreeDGraphSelectedCursor);
            }
        }

        /// <summary>
        /// Ignores wheel events whose pointer is outside the client area, then zooms about the
        /// event location.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
                return;

            ZoomByWheelDelta(e.Delta, e.Location);
        }

        /// <summary>
        /// The middle button starts panning: mouse capture keeps move events arriving after the
        /// pointer leaves the control, and the control takes focus. Other buttons go to the base
        /// handler.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle && initialized && viewport != null)
            {
                middleMousePanning = true;
                middleMousePanPoint = e.Location;
                Capture = true;
                Cursor = Cursors.SizeAll;
                Focus();
                return;
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Pans by the movement since the last event, then stores the new location so each move
        /// adds only its own distance.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (middleMousePanning && viewport != null)
            {
                viewport.PanBy(e.X - middleMousePanPoint.X, e.Y - middleMousePanPoint.Y);
                middleMousePanPoint = e.Location;
                Invalidate();
                return;
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Ends panning only on a middle-button release, then releases the capture and restores the
        /// cursor.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle && middleMousePanning)
            {
                middleMousePanning = false;
                Capture = false;
                Cursor = Cursors.Default;
                return;
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// ORs the requested flags into the pending ones and asks for a repaint, so a later call
        /// never clears a flag an earlier call set.
        /// </summary>
        public void MarkForRedrawal(bool graph, bool axes, bool currCursor, bool selCursor, bool RTValues)
        {
            redrawGraph |= graph;
            redrawAxes |= axes;
            redrawCurrCursor |= currCursor;
            redrawSelCursor |= selCursor;
            redrawRTValues |= RTValues;
            Invalidate();
        }

        /// <summary>
        /// Stores the live cursor in fractional cell coordinates without repainting.
        /// </summary>
        public void Set_Cursor(double x, double y)
        {
            cursorX = x;
            cursorY = y;
        }

        /// <summary>
        /// Sets the selected cell (SelCursorX, SelCursorY) without repainting or checking the
        /// range.
        /// </summary>
        public void Set_Current_Cursor(int x, int y)
        {
            SelCursorX = x;
            SelCursorY = y;
        }
        #endregion

        /// <summary>
        /// Keeps the viewport's pixel size and pan offset in step with the control. The world
        /// bounds are unchanged, so the picture stretches with the control.
        /// </summary>
        private void Graph3D_Resize(object sender, EventArgs e)
        {
            if (initialized)
                viewport.Resize(Width, Height);
        }

        /// <summary>
        /// Marks the arrow keys as input keys so they reach key handlers instead of moving focus to
        /// another control.
        /// </summary>
        private void Graph3D_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    e.IsInputKey = true;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            PreviewKeyDown += new PreviewKeyDownEventHandler(Graph3D_PreviewKeyDown);
            Resize += new EventHandler(Graph3D_Resize);
            ResumeLayout(false);
        }

        private bool redrawGraph, redrawAxes, redrawCurrCursor, redrawSelCursor, redrawRTValues;
        /// <summary>
        /// Initial sizes; CreateAxis replaces these arrays with larger ones when a table needs more
        /// labels or points.
        /// </summary>
        private string[] axisLabels = new string[49];
        private PointClass[] axisLabelPoints = new PointClass[49];
        private PointClass[] axisLabelAnchorPoints = new PointClass[49];
        private PointClass[] axisPoints = new PointClass[94];

        /// <summary>
        /// A vertex or axis point. x, y, z are the current model coordinates, and the original
        /// fields keep the values given first, which Scale, Rotate and Translate carry over to the
        /// new point they return.
        /// </summary>
        public class PointClass : ICloneable
        {
            public float x, y, z;
            public float originalX, originalY, originalZ;
            public Color pointColor;

            public PointClass()
            {
                x = 0;
                y = 0;
                z = 0;
                pointColor = Color.FromArgb(255, 255, 255);
            }

            public PointClass(float x, float y, float z)
            {
                this.x = x;
                this.y = y;
                this.z = z;
                originalX = x;
                originalY = y;
                originalZ = z;
                pointColor = Color.FromArgb(255, 255, 255);
            }

            /// <summary>
            /// Leaves the original fields at zero; Scale, Rotate and Translate copy them in
            /// afterwards.
            /// </summary>
            public PointClass(float x, float y, float z, Color pointColor)
            {
                this.x = x;
                this.y = y;
                this.z = z;
                this.pointColor = pointColor;
            }

            /// <summary>
            /// Puts the model coordinates back to the values given first, undoing centring, scaling
            /// and rotation.
            /// </summary>
            public void Reset()
            {
                x = originalX;
                y = originalY;
                z = originalZ;
            }

            public void SetColor(Color pointColor)
            {
                this.pointColor = pointColor;
            }

            /// <summary>
            /// Returns a new point with each coordinate multiplied and truncated toward zero; for
            /// example, 3.7 scaled by 1 becomes 3.
            /// </summary>
            public PointClass Scale(double xScale, double yScale, double zScale)
            {
                PointClass point = new PointClass((int)(x * xScale), (int)(y * yScale), (int)(z * zScale), pointColor);
                point.originalX = this.originalX;
                point.originalY = this.originalY;
                point.originalZ = this.originalZ;
                return point;
            }

            /// <summary>
            /// Returns a rotated copy, applying the X, then Y, then Z rotation for each non-zero
            /// angle in radians. With an X angle of 90 degrees, a point at y 1, z 0 moves to y 0, z
            /// -1.
            /// </summary>
            public PointClass Rotate(double xRot, double yRot, double zRot)
            {
                PointClass point = new PointClass(x, y, z, pointColor);
                point.originalX = this.originalX;
                point.originalY = this.originalY;
                point.originalZ = this.originalZ;

                if (xRot != 0)
                {
                    // The old z is kept because both new coordinates must be computed from the
                    // pair before rotation.
                    double oldZ = point.z;

                    point.z = (float)((point.z * Math.Cos(xRot)) - (point.y * Math.Sin(xRot)));
                    point.y = (float)((oldZ * Math.Sin(xRot)) + (point.y * Math.Cos(xRot)));
                }

                if (yRot != 0)
                {
                    double oldX = point.x;

                    point.x = (float)((point.x * Math.Cos(yRot)) - (point.z * Math.Sin(yRot)));
                    point.z = (float)((oldX * Math.Sin(yRot)) + (point.z * Math.Cos(yRot)));
                }

                if (zRot != 0)
                {
                    double oldX = point.x;
                    point.x = (float)((point.x * Math.Cos(zRot)) - (point.y * Math.Sin(zRot)));
                    point.y = (float)((oldX * Math.Sin(zRot)) + (point.y * Math.Cos(zRot)));
                }

                return point;
            }

            /// <summary>
            /// Returns a copy shifted by whole units.
            /// </summary>
            public PointClass Translate(int xTrans, int yTrans, int zTrans)
            {
                PointClass point = new PointClass(x + xTrans, y + yTrans, z + zTrans, pointColor);
                point.originalX = this.originalX;
                point.originalY = this.originalY;
                point.originalZ = this.originalZ;

                return point;
            }

            /// <summary>
            /// Shallow copy; the fields are floats and a Color struct, so the copy shares no
            /// mutable state with the source.
            /// </summary>
            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }

        /// <summary>
        /// Axis-aligned bounds whose width, breadth and height are the X, Y and Z spans. The
        /// constructor's sentinels are replaced by the first compared values.
        /// </summary>
        public class Extent
        {
            public float minX, minY, minZ;
            public float maxX, maxY, maxZ;
            public float width, height, breadth;

            public Extent()
            {
                minX = 999999;
                maxX = -999999;
                minY = 999999;
                maxY = -999999;
                minZ = 999999;
                maxZ = -999999;
            }
        }

        /// <summary>
        /// One surface cell between four neighbouring vertices, with their mean depth used for
        /// sorting.
        /// </summary>
        private class MeshCell
        {
            public PointClass TopLeft { get; set; }
            public PointClass TopRight { get; set; }
            public PointClass BottomLeft { get; set; }
            public PointClass BottomRight { get; set; }
            public float Depth { get; set; }
        }

        /// <summary>
        /// A line for the depth-sorted pass, used for box edges, ticks and surface grid lines.
        /// </summary>
        private class AxisLine
        {
            public PointClass Start { get; set; }
            public PointClass End { get; set; }
            public float Depth { get; set; }
            public Color Color { get; set; } = Theme.ThreeDGraphAxisMuted;
            public float Width { get; set; } = 1f;
        }

        /// <summary>
        /// Sortable wrapper that holds either a cell or a line; DrawGraph checks AxisLine first.
        /// </summary>
        private class SceneItem
        {
            public MeshCell MeshCell { get; set; }
            public AxisLine AxisLine { get; set; }
            public float Depth { get; set; }
        }

        /// <summary>
        /// Application-wide filter that turns a wheel message into zoom on the graph under the
        /// pointer, whichever control has focus.
        /// </summary>
        private class Graph3DMouseWheelMessageFilter : IMessageFilter
        {
            /// <summary>
            /// Returning true consumes the message so no other control scrolls. Returning false
            /// passes it on, which happens whenever no graph is under the pointer.
            /// </summary>
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != WM_MOUSEWHEEL)
                    return false;

                long wParam = m.WParam.ToInt64();
                long lParam = m.LParam.ToInt64();
                // The wheel delta is the signed high word of wParam, and the screen position is
                // two signed words in lParam, so negative coordinates on monitors left of or above
                // the primary screen come through intact.
                int delta = unchecked((short)((wParam >> 16) & 0xFFFF));
                int screenX = unchecked((short)(lParam & 0xFFFF));
                int screenY = unchecked((short)((lParam >> 16) & 0xFFFF));
                Point screenPoint = new Point(screenX, screenY);

                Graph3D graph = FindWheelZoomGraph(screenPoint);
                if (graph == null)
                    return false;

                graph.ZoomByWheelDelta(delta, graph.PointToClient(screenPoint));
                return true;
            }
        }

        /// <summary>
        /// Maps model coordinates to pixels and draws through g, which the owner sets before each
        /// paint. Zoom and pan apply around the control centre on top of the fixed world bounds.
        /// </summary>
        public class GraphicsViewPort
        {
            private const double MinimumZoom = 0.5;
            private const double MaximumZoom = 3.5;

            /// <summary>
            /// Current zoom, kept between 0.5 and 3.5 by ZoomAt.
            /// </summary>
            private double zoom = 1;

            public int minX, maxX, minY, maxY;
            public int width, height;
            /// <summary>
            /// World spans maxX - minX and maxY - minY. height2 is negative for the bounds Graph3D
            /// passes, which flips the vertical axis.
            /// </summary>
            int width2, height2;

            /// <summary>
            /// Reused by DrawGradientFillTriangle; path is reset before each use.
            /// </summary>
            Point[] points = new Point[3];
            GraphicsPath path = new GraphicsPath();
            public Graphics g;
            PathGradientBrush pthGrBrush;

            /// <summary>
            /// Pan offset in pixels, changed by ZoomAt and PanBy and rescaled on Resize.
            /// </summary>
            double offsetX;
            double offsetY;

            public GraphicsViewPort(int minX, int minY, int maxX, int maxY, int width, int height)
            {
                this.minX = minX;
                this.maxX = maxX;
                this.minY = minY;
                this.maxY = maxY;

                this.width = width;
                this.height = height;
                width2 = maxX - minX;
                height2 = maxY - minY;
            }

            /// <summary>
            /// Maps model x, y linearly from the world bounds to pixels, scales about the control
            /// centre by zoom and adds the pan offset; z passes through for depth use. Example:
            /// bounds 0 to 100, width 400, zoom 1.5 and no pan turn x 75 into 300, then 200 + 100 ×
            /// 1.5 = 350. A zero span is replaced by 1 to avoid dividing by zero.
            /// </summary>
            public PointClass Transform(int x, int y, int z)
            {
                PointClass point = new PointClass();

                int divisorX = width2 == 0 ? 1 : width2;
                int divisorY = height2 == 0 ? 1 : height2;

                double normalizedX = (x - minX) / (double)divisorX * width;
                double normalizedY = (y - minY) / (double)divisorY * height;
                double centerX = width / 2d;
                double centerY = height / 2d;

                point.x = (float)(centerX + offsetX + (normalizedX - centerX) * zoom);
                point.y = (float)(centerY + offsetY + (normalizedY - centerY) * zoom);
                point.z = z;

                return point;
            }

            /// <summary>
            /// Scales the pan offset by the size ratio so a panned picture keeps its relative
            /// position: a 40-pixel offset in a 400-pixel control becomes 60 at 600. A previous
            /// size of zero leaves the offset unchanged.
            /// </summary>
            public void Resize(int width, int height)
            {
                if (this.width > 0)
                    offsetX *= width / (double)this.width;
                if (this.height > 0)
                    offsetY *= height / (double)this.height;

                this.width = width;
                this.height = height;
            }

            /// <summary>
            /// Zooms while keeping the pixel under focusPoint fixed. Transform gives centre +
            /// offset + (n - centre) × zoom, so the new offset is focus - centre - ratio × (focus -
            /// centre - offset). Example: width 400, offset 0, zoom 1 to 1.12 and focus x 300 give
            /// offset -12, and that point stays at 200 - 12 + 100 × 1.12 = 300. Changes under
            /// 0.001, as at a clamp limit, are skipped.
            /// </summary>
            public void ZoomAt(Point focusPoint, double factor)
            {
                if (factor <= 0 || width <= 0 || height <= 0)
                    return;

                double oldZoom = zoom;
                double newZoom = Math.Max(MinimumZoom, Math.Min(MaximumZoom, zoom * factor));
                if (Math.Abs(newZoom - oldZoom) < 0.001)
                    return;

                double centerX = width / 2d;
                double centerY = height / 2d;
                double zoomRatio = newZoom / oldZoom;
                offsetX = focusPoint.X - centerX - zoomRatio * (focusPoint.X - centerX - offsetX);
                offsetY = focusPoint.Y - centerY - zoomRatio * (focusPoint.Y - centerY - offsetY);
                zoom = newZoom;
            }

            public void PanBy(int deltaX, int deltaY)
            {
                offsetX += deltaX;
                offsetY += deltaY;
            }

            /// <summary>
            /// Fills the whole control with the vertical background gradient; the gradient
            /// rectangle is kept at least 1 × 1 pixel.
            /// </summary>
            public void Clear()
            {
                using (LinearGradientBrush background = new LinearGradientBrush(new Rectangle(0, 0, Math.Max(1, width), Math.Max(1, height)), Theme.ThreeDGraphBackTop, Theme.ThreeDGraphBackBottom, LinearGradientMode.Vertical))
                {
                    g.FillRectangle(background, 0, 0, width, height);
                }
            }

            /// <summary>
            /// Draws a small green mark at the projected point, only when z is above zero.
            /// </summary>
            public void DrawPoint(int x, int y, int z)
            {
                Pen colorPen = new Pen(Color.Green, 4);
                PointClass newPoint = Transform(x, y, z);

                if (z > 0)
                {
                    int pointerX = 0; int pointerY = 0;
                    pointerX = (int)newPoint.x; pointerY = (int)newPoint.y;

                    g.DrawEllipse(colorPen, pointerX, pointerY, 1, 0);
                }
            }

            public void DrawLine(int x, int y, int z, int x2, int y2, int z2)
            {
                DrawLine(x, y, z, x2, y2, z2, Theme.ThreeDGraphMeshLine, 1f);
            }

            /// <summary>
            /// Projects both ends and draws a line between them, truncating the pixel coordinates
            /// to integers; the pen is disposed after drawing.
            /// </summary>
            public void DrawLine(int x, int y, int z, int x2, int y2, int z2, Color color, float width)
            {
                Pen colorPen = new Pen(color, width);
                PointClass point1 = Transform(x, y, z);
                PointClass point2 = Transform(x2, y2, z2);

                int line1X = 0; int line1Y = 0;

                line1X = (int)point1.x; line1Y = (int)point1.y;

                int line2X = 0; int line2Y = 0;

                line2X = (int)point2.x; line2Y = (int)point2.y;

                g.DrawLine(colorPen, line1X, line1Y, line2X, line2Y);
                colorPen.Dispose();
            }

            /// <summary>
            /// Fills a triangle with a path gradient: each corner takes its own colour and the
            /// centre takes the integer average of the three. Exceptions while drawing are caught,
            /// and the brush is disposed either way.
            /// </summary>
            public void DrawGradientFillTriangle(PointClass pt1, PointClass pt2, PointClass pt3, Color color1, Color color2, Color color3)
            {
                try
                {
                    pt1 = Transform((int)pt1.x, (int)pt1.y, (int)pt1.z);
                    pt2 = Transform((int)pt2.x, (int)pt2.y, (int)pt2.z);
                    pt3 = Transform((int)pt3.x, (int)pt3.y, (int)pt3.z);

                    points[0].X = (int)pt1.x;
                    points[0].Y = (int)pt1.y;

                    points[1].X = (int)pt2.x;
                    points[1].Y = (int)pt2.y;

                    points[2].X = (int)pt3.x;
                    points[2].Y = (int)pt3.y;

                    path.Reset();
                    path.AddLines(points);
                    pthGrBrush = new PathGradientBrush(path);

                    int r = 0;
                    int gr = 0;
                    int b = 0;

                    r = color1.R;
                    r += color2.R;
                    r += color3.R;
                    r = r / 3;

                    gr = color1.G;
                    gr += color2.G;
                    gr += color3.G;
                    gr = gr / 3;

                    b = color1.B;
                    b += color2.B;
                    b += color3.B;
                    b = b / 3;

                    pthGrBrush.CenterColor = Color.FromArgb(255, r, gr, b);
                    Color[] colors = { color1, color2, color3 };
                    pthGrBrush.SurroundColors = colors;

                    g.FillPath(pthGrBrush, path);

                    colors = null;
                }
                catch (Exception) { }
                if (pthGrBrush != null)
                {
                    pthGrBrush.Dispose();
                    pthGrBrush = null;
                }
            }

            /// <summary>
            /// Fills one surface cell. The surround colours follow the polygon's vertex order, so
            /// each corner keeps its vertex colour, and the centre takes the integer average of the
            /// four. Any exception while building or filling the path is caught, and the cell is
            /// left unfilled.
            /// </summary>
            public void DrawGradientFillQuad(PointClass topLeft, PointClass topRight, PointClass bottomRight, PointClass bottomLeft)
            {
                try
                {
                    PointClass transformedTopLeft = Transform((int)topLeft.x, (int)topLeft.y, (int)topLeft.z);
                    PointClass transformedTopRight = Transform((int)topRight.x, (int)topRight.y, (int)topRight.z);
                    PointClass transformedBottomRight = Transform((int)bottomRight.x, (int)bottomRight.y, (int)bottomRight.z);
                    PointClass transformedBottomLeft = Transform((int)bottomLeft.x, (int)bottomLeft.y, (int)bottomLeft.z);

                    Point[] quadPoints =
                    {
                        new Point((int)transformedTopLeft.x, (int)transformedTopLeft.y),
                        new Point((int)transformedTopRight.x, (int)transformedTopRight.y),
                        new Point((int)transformedBottomRight.x, (int)transformedBottomRight.y),
                        new Point((int)transformedBottomLeft.x, (int)transformedBottomLeft.y)
                    };

                    path.Reset();
                    path.AddPolygon(quadPoints);

                    using (PathGradientBrush gradientBrush = new PathGradientBrush(path))
                    {
                        int r = (topLeft.pointColor.R + topRight.pointColor.R + bottomRight.pointColor.R + bottomLeft.pointColor.R) / 4;
                        int gr = (topLeft.pointColor.G + topRight.pointColor.G + bottomRight.pointColor.G + bottomLeft.pointColor.G) / 4;
                        int b = (topLeft.pointColor.B + topRight.pointColor.B + bottomRight.pointColor.B + bottomLeft.pointColor.B) / 4;

                        gradientBrush.CenterColor = Color.FromArgb(r, gr, b);
                        gradientBrush.SurroundColors = new[]
                        {
                            topLeft.pointColor,
                            topRight.pointColor,
                            bottomRight.pointColor,
                            bottomLeft.pointColor
                        };

                        g.FillPath(gradientBrush, path);
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Draws a 10-pixel dot at the projected point and a boxed label with the point's
            /// originalZ to two decimals, 20 pixels right and 15 up. If the label overlaps an
            /// occupied rectangle, it moves just below that rectangle, for up to eight tries, and
            /// the final rectangle is added to the list. A null point draws nothing.
            /// </summary>
            public void DrawCursor(ref Brush brush, PointClass pt1, ref double width, ref double height, List<RectangleF> occupiedLabels)
            {
                if (pt1 == null)
                    return;

                double zValue = pt1.originalZ;
                PointClass screenPoint = Transform((int)pt1.x, (int)pt1.y, (int)pt1.z);
                Rectangle rect = new Rectangle();
                rect.X = (int)(screenPoint.x - width / 2);
                rect.Y = (int)(screenPoint.y - height / 2);

                rect.Width = (int)width;
                rect.Height = (int)height;

                g.FillEllipse(brush, rect);
                string zValueText = zValue.ToString("F2");
                float labelOffsetX = 20;
                float labelOffsetY = -15;
                if (occupiedLabels != null)
                {
                    RectangleF labelRect = GetLabelRect(zValueText, screenPoint, labelOffsetX, labelOffsetY, 10);
                    for (int shift = 0; shift < 8; shift++)
                    {
                        RectangleF occupiedRect = RectangleF.Empty;
                        foreach (RectangleF occupied in occupiedLabels)
                        {
                            if (labelRect.IntersectsWith(occupied))
                            {
                                occupiedRect = occupied;
                                break;
                            }
                        }

                        if (occupiedRect == RectangleF.Empty)
                            break;

                        // Places the label's top 4 pixels below the occupied rectangle's bottom.
                        labelOffsetY = occupiedRect.Bottom + 4 - screenPoint.y;
                        labelRect = GetLabelRect(zValueText, screenPoint, labelOffsetX, labelOffsetY, 10);
                    }

                    occupiedLabels.Add(labelRect);
                }
                DrawString(zValueText, pt1, labelOffsetX, labelOffsetY, 10, Theme.TwoDReadoutText, Theme.TwoDReadoutBack);
            }

            /// <summary>
            /// Must match the box DrawString draws: text centred on the point plus the offsets,
            /// padded by 6 by 4 pixels.
            /// </summary>
            private RectangleF GetLabelRect(string text, PointClass screenPt, float offsetX, float offsetY, int size)
            {
                using (Font font = Theme.UiFont(size, FontStyle.Regular))
                {
                    SizeF labelSize = g.MeasureString(text, font, new SizeF(1000, 1000), StringFormat.GenericDefault);
                    return new RectangleF((float)(screenPt.x - labelSize.Width / 2 + offsetX), (float)(screenPt.y + offsetY), labelSize.Width + 6, labelSize.Height + 4);
                }
            }

            /// <summary>
            /// Projects the point and draws the text centred horizontally on it plus the offsets.
            /// With a background colour, a padded, filled and bordered box goes behind it; the text
            /// is inset by 3 and 2 pixels in both cases.
            /// </summary>
            public void DrawString(string text, PointClass pt1, float offsetX, float offsetY, int size, Color color, Color bkColor)
            {
                pt1 = Transform((int)pt1.x, (int)pt1.y, (int)pt1.z);
                using (Font font = Theme.UiFont(size, FontStyle.Regular))
                using (SolidBrush brush = new SolidBrush(color))
                {
                    SizeF drawFont; drawFont = new SizeF();
                    drawFont = new SizeF(1000, 1000);
                    SizeF drawSize = g.MeasureString(text, font, drawFont, StringFormat.GenericDefault);

                    if (bkColor != Color.Empty)
                    {
                        RectangleF bkRect; bkRect = new RectangleF();
                        bkRect.X = (float)(pt1.x - drawSize.Width / 2 + offsetX);
                        bkRect.Y = (float)(pt1.y + offsetY);

                        bkRect.Width = drawSize.Width + 6;
                        bkRect.Height = drawSize.Height + 4;
                        using (SolidBrush backBrush = new SolidBrush(bkColor))
                        using (Pen borderPen = new Pen(Theme.TwoDReadoutBorder))
                        {
                            g.FillRectangle(backBrush, bkRect);
                            g.DrawRectangle(borderPen, Rectangle.Round(bkRect));
                        }
                    }
                    g.DrawString(text, font, brush, (float)pt1.x - drawSize.Width / 2 + offsetX + 3, (float)pt1.y + offsetY + 2, StringFormat.GenericDefault);
                }
            }
        }

        /// <summary>
        /// Box edge chosen for ticks, with outward signs of -1, 0 or 1 per axis from
        /// CreateAxisEdge.
        /// </summary>
        private class AxisEdge
        {
            public PointClass Start { get; set; }
            public PointClass End { get; set; }
            public float OutwardX { get; set; }
            public float OutwardY { get; set; }
        }
    }
}
