/*
 * Implements a movable, resizable widget frame: a fill panel holding a menu pinned to its
 * top-right corner, surrounded by four edge labels. Mouse handlers are attached recursively to the
 * widget and to every child, including children added later, so in telemetry-tile chrome mode a
 * press anywhere is hit-tested against invisible zones along the edges and the top strip, while in
 * the other mode the edge labels take the gestures themselves. Both paths turn the mouse position
 * into proposed bounds, pass them through WidgetSnapHelper, apply the result and show guide lines.
 * On release, grid snapping runs only when no smart snap happened. Press, move and release share
 * BorderSide, the two mouse offsets and currentDragSmartSnapped.
 */
using FENLAVIK.UI.Component.Widgets.Snapping;
using FENLAVIK.UI.Controllers.Widgets;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Util.Log;
using System;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.UI;

namespace FENLAVIK.UI.Component.Widgets
{
    public partial class BasicControl : UserControl, IBasicControl, ITaskDispatchable
    {
        /// <summary>
        /// Height of the top strip that starts a move in telemetry mode. HitTestTelemetryChrome
        /// caps it at half the widget height.
        /// </summary>
        private const int TelemetryMoveZoneHeight = 14;
        /// <summary>
        /// Thickness of the resize zones in telemetry mode. It is capped at a third of the width,
        /// so a 12-pixel-wide widget gets 4-pixel zones.
        /// </summary>
        private const int TelemetryResizeZoneSize = 6;

        protected static ILogger Logger = LogRepository.Instance["Core"];

      
        /// <summary>
        /// Each value is a single bit, so Border_ToggleAttributes can set and clear one side with
        /// XOR.
        /// </summary>
        [Flags]
        public enum BorderSides
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8,
        }
        
        /// <summary>
        /// Raised through OnControlShowMenu whenever the widget menu reports a click.
        /// </summary>
        public virtual event EventHandler ControlShowMenu;

        
        public bool ShouldGrabFocus { get; set; }


        /// <summary>
        /// Asks the registry for the high-speed dispatcher on every read rather than keeping it in
        /// a field.
        /// </summary>
        public TaskDispatcher TaskDispatcher
        {
            get
            {
                return TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher();
            }
        }

        /// <summary>
        /// Assigned once in the constructor, bound to this control.
        /// </summary>
        public IMessageBoxDialog DialogBuilder { get; private set; }

        public IWidgetMenu WidgetMenu
        {
            get { return widgetMenu; }
        }
       
        protected ErrorProvider markError = new();

        /// <summary>
        /// Static, so one value is shared by all widgets. It is read in the constructor and
        /// whenever non-telemetry chrome is applied, so a change only shows on widgets built or
        /// re-applied afterwards.
        /// </summary>
        public static Color ApplicationBorderColor { get; set; } = Theme.BorderSubtle;
        public static Color ApplicationBackColor { get; set; } = Theme.Surface;
        /// <summary>
        /// Highlight an edge label takes while the mouse hovers over it in the framed mode.
        /// </summary>
        private Color EdgeSelectedColor = Theme.FocusRing;
        /// <summary>
        /// Normal edge colour. Border_ToggleAttributes compares an edge against it to decide
        /// whether that edge is currently highlighted.
        /// </summary>
        private Color BorderColor = Theme.BorderSubtle;

        /// <summary>
        /// Press position relative to the widget (telemetry path) or to the pressed edge label
        /// (border path). Only the Top move uses it, so the grabbed point stays under the cursor.
        /// </summary>
        private int mouseOffsetX;
        private int mouseoffsetY;

        /// <summary>
        /// Set by each move step when the snap helper aligned the widget to something. Release
        /// reads it and skips grid snapping so the smart alignment is not undone.
        /// </summary>
        private bool currentDragSmartSnapped;
        private WidgetChromeMode chromeMode;
        /// <summary>
        /// Created lazily on the parent during a drag, then disposed and set to null whenever the
        /// guides are cleared.
        /// </summary>
        private WidgetSnapGuideOverlay snapGuideOverlay;

        /// <summary>
        /// Designer sizes of the edge labels. LayoutTelemetryHitZones shrinks the labels to zero,
        /// and leaving telemetry mode restores these sizes.
        /// </summary>
        private Size topEdgeSize;
        private Size bottomEdgeSize;
        private Size leftEdgeSize;
        private Size rightEdgeSize;

        /// <summary>
        /// Order matters here: the edge sizes are captured before ApplyChromeMode may zero them,
        /// and the controller is created last, after all handlers and state are in place. Edge
        /// labels receive both the general widget handlers and the border handlers.
        /// </summary>
        public BasicControl()
        {
            InitializeComponent();
            PixelLayoutScaling.Apply(this, "BasicControl", true);

            DialogBuilder = new ControlMessageBoxDialog(this);

            this.BackColor = ApplicationBorderColor;
            this.ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8.75f);
            mainContainer.BackColor = ApplicationBackColor;
            mainContainer.ForeColor = Theme.TextPrimary;

            mainContainer.Parent = this;

            AddControlEventHandlers(this);

            topEdge.Tag = BorderSides.Top;
            bottomEdge.Tag = BorderSides.Bottom;
            rightEdge.Tag = BorderSides.Right;
            leftEdge.Tag = BorderSides.Left;

            topEdge.BackColor = Theme.BorderSubtle;
            bottomEdge.BackColor = Theme.BorderSubtle;
            rightEdge.BackColor = Theme.BorderSubtle;
            leftEdge.BackColor = Theme.BorderSubtle;

            AddBorderEventHandlers(topEdge);
            AddBorderEventHandlers(bottomEdge);
            AddBorderEventHandlers(rightEdge);
            AddBorderEventHandlers(leftEdge);

            topEdgeSize = topEdge.Size;
            bottomEdgeSize = bottomEdge.Size;
            leftEdgeSize = leftEdge.Size;
            rightEdgeSize = rightEdge.Size;

            ApplyChromeMode();

            mainContainer.SizeChanged += MainContainer_SizeChanged;
            this.Load += Widget_Load;

            widgetMenu.MenuClick += MenuButton_Click;
            widgetMenu.Resize += WidgetMenu_Resize;

            // Removes any guide overlay still drawn on the parent when the widget goes away.
            Disposed += (sender, e) => ClearSmartSnapGuides();

            //Finally setup the controller
            new BasicControlController(this);
        }

        /// <summary>
        /// Runs Dispose on the control's UI thread when called from another thread.
        /// </summary>
        public void DisposeControl()
        {
            this.InvokeIfRequired(() =>
            {
                Dispose();
            });
        }

        /// <summary>
        /// Sets Visible on the UI thread.
        /// </summary>
        public void SetVisible(bool visibility)
        {
            this.InvokeIfRequired(() =>
            {
                return Visible = visibility;
            });
           
        }

        public Control GetControl()
        {
            return this;
        }

        public virtual Point GetAutoScrollPosition()
        {
            // Return AutoScrollPosition in the following priority :
            // - First, if the parent is a Panel, then the Panel has priority
            // - Otherwise, this control's own position is used
            if (Parent is Panel parentPanel)
                return parentPanel.AutoScrollPosition;

            return AutoScrollPosition;
        }

        /// <summary>
        /// Passes a new empty EventArgs to subscribers, not the incoming argument.
        /// </summary>
        protected void OnControlShowMenu(EventArgs e)
        {
            // Raise the ControlShowMenu event
         ControlShowMenu?.Invoke(this, new EventArgs());
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            OnControlShowMenu(e);
        }

        /// <summary>
        /// Right-aligns the menu inside the container. With a 142-pixel container and a 106-pixel
        /// menu, X is 36, the designer position. BringToFront keeps the menu above the container's
        /// other children.
        /// </summary>
        protected void WidgetMenuAdjustLocation()
        {
            widgetMenu.Location = new Point(mainContainer.Width - widgetMenu.Width, 0);
            widgetMenu.BringToFront();
        }

        private void WidgetMenu_Resize(object sender, EventArgs e)
        {
            WidgetMenuAdjustLocation();
        }

        private void MainContainer_SizeChanged(object sender, EventArgs e)
        {
            WidgetMenuAdjustLocation();
        }


        private void Widget_Load(object sender, EventArgs e)
        {
            WidgetMenuAdjustLocation();
        }

        /// <summary>
        /// Keeps the telemetry hit-zone labels at the new edges. Outside telemetry mode the layout
        /// call returns at once.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutTelemetryHitZones();
        }

        /// <summary>
        /// Subscribing to ControlAdded on every level means controls nested later are wired as
        /// well. ControlRemoved undoes this for a removed subtree.
        /// </summary>
        private void AddControlEventHandlers(Control c)
        {
            c.ControlAdded += Widget_ControlAdded;
            c.ControlRemoved += Widget_ControlRemoved;

            c.MouseDown += Widget_MouseDown;
            c.MouseMove += Widget_MouseMove;
            c.MouseUp += Widget_MouseUp;

            c.MouseEnter += Widget_MouseEnter;
            c.MouseLeave += Widget_MouseLeave;

            foreach (Control child in c.Controls)
                AddControlEventHandlers(child);
        }

        /// <summary>
        /// Mirror of AddControlEventHandlers, walking the same subtree so no handler stays on a
        /// detached control.
        /// </summary>
        private void RemoveControlEventHandlers(Control c)
        {
            c.ControlAdded -= Widget_ControlAdded;
            c.ControlRemoved -= Widget_ControlRemoved;

            c.MouseDown -= Widget_MouseDown;
            c.MouseMove -= Widget_MouseMove;
            c.MouseUp -= Widget_MouseUp;

            c.MouseEnter -= Widget_MouseEnter;
            c.MouseLeave -= Widget_MouseLeave;

            foreach (Control child in c.Controls)
                RemoveControlEventHandlers(child);
        }

        protected void Widget_ControlRemoved(object sender, ControlEventArgs e)
        {
            RemoveControlEventHandlers(e.Control);
        }

        /// <summary>
        /// New children are also passed through the theme applicator so they match the widget's
        /// colours.
        /// </summary>
        protected void Widget_ControlAdded(object sender, ControlEventArgs e)
        {
            AddControlEventHandlers(e.Control);
            ThemeApplicator.ApplyControlTree(e.Control);
        }

        /// <summary>
        /// Any press raises the widget if it is not already in front. Buttons are the one sender
        /// that does not take focus. In telemetry mode a left press is then hit-tested in widget
        /// coordinates.
        /// </summary>
        private void Widget_MouseDown(object sender, MouseEventArgs e)
        {
            if (!this.IsInFront())
            {
                this.BringToFront();

                //At least a button is the only exception where we don't want focus on the widget, everything else
                //will trager this however.

                if (!(sender is Button))
                {
                    this.Focus();
                }
            }

            if (chromeMode == WidgetChromeMode.TelemetryTile
                && e.Button == MouseButtons.Left
                && !(sender is Button)
                && sender is Control sourceControl)
            {
                Point localPoint = ToWidgetPoint(sourceControl, e.Location);
                BorderSides border = HitTestTelemetryChrome(localPoint);

                // A press inside a zone starts a gesture: the side and offset are recorded and the
                // source control captures the mouse, so moves keep arriving even when the cursor
                // leaves it.
                if (border != BorderSides.None)
                {
                    BorderSide = border;
                    mouseOffsetX = localPoint.X;
                    mouseoffsetY = localPoint.Y;
                    currentDragSmartSnapped = false;
                    sourceControl.Capture = true;
                    SetTelemetryCursor(sourceControl, border);
                    ClearSmartSnapGuides();
                }
            }
        }

        /// <summary>
        /// While a side is recorded and the left button is down, each move drives the drag.
        /// Otherwise the move only updates the hover cursor.
        /// </summary>
        private void Widget_MouseMove(object sender, MouseEventArgs e)
        {
            if (!(chromeMode == WidgetChromeMode.TelemetryTile && sender is Control sourceControl))
                return;

            if (BorderSide != BorderSides.None && (e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                MoveOrResizeFromTelemetryGesture(BorderSide);
                return;
            }

            BorderSides hoverBorder = HitTestTelemetryChrome(ToWidgetPoint(sourceControl, e.Location));
            SetTelemetryCursor(sourceControl, hoverBorder);
        }

        /// <summary>
        /// Capture and drag state are reset before the early returns, so the next press starts
        /// clean even after a right-button release or a smart snap. A Top gesture snaps the
        /// location to the grid; the other sides snap the size.
        /// </summary>
        private void Widget_MouseUp(object sender, MouseEventArgs e)
        {
            if (chromeMode != WidgetChromeMode.TelemetryTile || BorderSide == BorderSides.None)
                return;

            if (sender is Control sourceControl)
                sourceControl.Capture = false;

            BorderSides oldBorderSide = BorderSide;
            BorderSide = BorderSides.None;
            bool dragSmartSnapped = currentDragSmartSnapped;
            currentDragSmartSnapped = false;
            ClearSmartSnapGuides();

            if (e.Button != MouseButtons.Left || dragSmartSnapped)
                return;

            if (!IsValidGridSize())
                return;

            if (oldBorderSide == BorderSides.Top && LocationGridSnap)
                Location = GetSnapLocation(Location, GridSize);
            else if (oldBorderSide == BorderSides.Left ||
                oldBorderSide == BorderSides.Right ||
                oldBorderSide == BorderSides.Bottom)
            {
                if (ResizeGridSnap)
                    Size = GetSnapSize(Size, GridSize);
            }
        }

        private void Widget_MouseEnter(object sender, EventArgs e)
        {
            if (chromeMode == WidgetChromeMode.TelemetryTile)
                SetTelemetryChromeActive(true);
        }

        /// <summary>
        /// MouseLeave also fires when the pointer moves between child controls, so the overlay is
        /// hidden only if the pointer is really outside the widget and focus is not inside it.
        /// </summary>
        private void Widget_MouseLeave(object sender, EventArgs e)
        {
            if (chromeMode == WidgetChromeMode.TelemetryTile
                && !ClientRectangle.Contains(PointToClient(Control.MousePosition))
                && !ContainsFocus)
            {
                SetTelemetryChromeActive(false);
            }
        }

        /// <summary>
        /// When focus leaves, the overlay is hidden unless the mouse is still over the widget.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            if (chromeMode == WidgetChromeMode.TelemetryTile
                && !ClientRectangle.Contains(PointToClient(Control.MousePosition)))
            {
                SetTelemetryChromeActive(false);
            }
        }

        /// <summary>
        /// Lets other code ask whether a point in another control's coordinates falls on a
        /// telemetry move or resize zone. It is false outside telemetry mode or when the source is
        /// null.
        /// </summary>
        public bool IsTelemetryChromePoint(Control source, Point sourcePoint)
        {
            if (chromeMode != WidgetChromeMode.TelemetryTile || source == null)
                return false;

            return HitTestTelemetryChrome(ToWidgetPoint(source, sourcePoint)) != BorderSides.None;
        }

        /// <summary>
        /// Goes through screen coordinates so points from any descendant map into this widget's
        /// client area.
        /// </summary>
        private Point ToWidgetPoint(Control source, Point sourcePoint)
        {
            return PointToClient(source.PointToScreen(sourcePoint));
        }

        /// <summary>
        /// The checks run in order, and that order settles overlaps. Bottom wins across the full
        /// width, Left wins over Top in the corner, Right starts only below the move strip, and Top
        /// stops before the menu. For a 150x100 widget with a 106-pixel menu: resize zone 6, move
        /// strip 14, menu zone 110, so (20,5) is Top, (147,50) is Right and (145,10) is None.
        /// </summary>
        private BorderSides HitTestTelemetryChrome(Point widgetPoint)
        {
            if (chromeMode != WidgetChromeMode.TelemetryTile
                || widgetPoint.X < 0
                || widgetPoint.Y < 0
                || widgetPoint.X >= Width
                || widgetPoint.Y >= Height)
            {
                return BorderSides.None;
            }

            int resizeZone = Math.Min(TelemetryResizeZoneSize, Math.Max(1, Width / 3));
            int moveZoneHeight = Math.Min(TelemetryMoveZoneHeight, Math.Max(1, Height / 2));
            int menuZoneWidth = Math.Max(24, widgetMenu.Width + 4);

            if (widgetPoint.Y >= Height - resizeZone)
                return BorderSides.Bottom;

            if (widgetPoint.X < resizeZone)
                return BorderSides.Left;

            if (widgetPoint.X >= Width - resizeZone && widgetPoint.Y > moveZoneHeight)
                return BorderSides.Right;

            if (widgetPoint.Y < moveZoneHeight && widgetPoint.X < Width - menuZoneWidth)
                return BorderSides.Top;

            return BorderSides.None;
        }

        /// <summary>
        /// Left and Right get a vertical split cursor, Bottom a horizontal one, Top the move
        /// cursor, and any other value the default.
        /// </summary>
        private void SetTelemetryCursor(Control control, BorderSides border)
        {
            if (control == null)
                return;

            switch (border)
            {
                case BorderSides.Left:
                case BorderSides.Right:
                    control.Cursor = Cursors.VSplit;
                    break;
                case BorderSides.Bottom:
                    control.Cursor = Cursors.HSplit;
                    break;
                case BorderSides.Top:
                    control.Cursor = Cursors.SizeAll;
                    break;
                default:
                    control.Cursor = Cursors.Default;
                    break;
            }
        }

        /// <summary>
        /// The mouse position is taken in parent coordinates because the widget's bounds are
        /// expressed there. Without a parent there is no frame of reference, so nothing moves.
        /// </summary>
        private void MoveOrResizeFromTelemetryGesture(BorderSides border)
        {
            if (Parent == null)
                return;

            Point position = Parent.PointToClient(Control.MousePosition);
            Rectangle proposedBounds = GetProposedBounds(position, border);
            WidgetSnapOperation operation = GetSnapOperation(border);
            // Moves follow the location grid flag and every resize follows the size grid flag.
            bool gridSnap = border == BorderSides.Top ? LocationGridSnap : ResizeGridSnap;
            WidgetSnapResult snapResult = WidgetSnapHelper.Snap(Parent, this, proposedBounds, operation, gridSnap);
            Bounds = snapResult.Bounds;
            currentDragSmartSnapped = snapResult.HasSnap;
            UpdateSmartSnapGuides(snapResult);
        }

        /// <summary>
        /// Setting the current value again does nothing. A change re-applies all chrome layout.
        /// </summary>
        protected WidgetChromeMode ChromeMode
        {
            get { return chromeMode; }
            set
            {
                if (chromeMode == value)
                    return;

                chromeMode = value;
                ApplyChromeMode();
            }
        }

        /// <summary>
        /// In telemetry mode, holds the side being dragged, or None. In the framed mode,
        /// Border_ToggleAttributes sets and clears bits in it on hover.
        /// </summary>
        private BorderSides BorderSide { get; set; }

        /// <summary>
        /// Telemetry mode copies the parent's background, or the canvas colour when there is no
        /// parent yet (as in the constructor), so the tile blends in. It hides and undocks the
        /// edges and switches the menu to an overlay hidden until hover. The framed mode restores
        /// the captured sizes and the docking, and repaints the edges with the stored border
        /// colour.
        /// </summary>
        private void ApplyChromeMode()
        {
            if (chromeMode == WidgetChromeMode.TelemetryTile)
            {
                SuspendLayout();
                BackColor = Parent?.BackColor ?? Theme.Canvas;
                mainContainer.BackColor = BackColor;
                mainContainer.Dock = DockStyle.Fill;
                mainContainer.Location = Point.Empty;
                mainContainer.Margin = Padding.Empty;
                topEdge.Dock = DockStyle.None;
                bottomEdge.Dock = DockStyle.None;
                leftEdge.Dock = DockStyle.None;
                rightEdge.Dock = DockStyle.None;
                topEdge.Visible = false;
                bottomEdge.Visible = false;
                leftEdge.Visible = false;
                rightEdge.Visible = false;
                topEdge.BackColor = Color.Transparent;
                bottomEdge.BackColor = Color.Transparent;
                leftEdge.BackColor = Color.Transparent;
                rightEdge.BackColor = Color.Transparent;
                widgetMenu.SetTelemetryOverlayMode(true);
                SetTelemetryChromeActive(false);
                LayoutTelemetryHitZones();
                ResumeLayout(true);
            }
            else
            {
                SuspendLayout();
                BackColor = ApplicationBorderColor;
                mainContainer.BackColor = ApplicationBackColor;
                topEdge.Visible = true;
                bottomEdge.Visible = true;
                leftEdge.Visible = true;
                rightEdge.Visible = true;
                topEdge.Size = topEdgeSize;
                bottomEdge.Size = bottomEdgeSize;
                leftEdge.Size = leftEdgeSize;
                rightEdge.Size = rightEdgeSize;
                leftEdge.Dock = DockStyle.Left;
                rightEdge.Dock = DockStyle.Right;
                topEdge.Dock = DockStyle.Top;
                bottomEdge.Dock = DockStyle.Bottom;
                SetBorderColor(BorderColor);
                widgetMenu.SetTelemetryOverlayMode(false);
                ResumeLayout(true);
            }

            WidgetMenuAdjustLocation();
        }

        /// <summary>
        /// The edge labels are reduced to zero size; telemetry hit-testing is done in
        /// HitTestTelemetryChrome from widget coordinates. The right and bottom labels are still
        /// placed at the zone offsets, for example X 144 on a 150-wide widget.
        /// </summary>
        private void LayoutTelemetryHitZones()
        {
            if (chromeMode != WidgetChromeMode.TelemetryTile)
                return;

            int edgeSize = Math.Min(TelemetryResizeZoneSize, Math.Max(1, Width / 3));
            topEdge.SetBounds(0, 0, 0, 0);
            leftEdge.SetBounds(0, 0, 0, 0);
            rightEdge.SetBounds(Math.Max(0, Width - edgeSize), 0, 0, 0);
            bottomEdge.SetBounds(0, Math.Max(0, Height - edgeSize), 0, 0);
            widgetMenu.BringToFront();
        }

        /// <summary>
        /// Shows or hides the menu overlay, then re-aligns it because its width may change.
        /// </summary>
        private void SetTelemetryChromeActive(bool active)
        {
            if (chromeMode != WidgetChromeMode.TelemetryTile)
                return;

            widgetMenu.SetTelemetryOverlayVisible(active);
            WidgetMenuAdjustLocation();
        }

        /// <summary>
        /// Both enter and leave call the same toggle, which relies on them arriving in pairs.
        /// </summary>
        private void AddBorderEventHandlers(Control c)
        {
            c.MouseEnter += Border_ToggleAttributes;
            c.MouseLeave += Border_ToggleAttributes;
            c.MouseDown += Border_MouseClick;
            c.MouseMove += Border_MouseMove;
            c.MouseUp += Border_MouseUp;
        }

        /// <summary>
        /// Framed-mode counterpart of the telemetry drag. The side comes from the label's Tag, and
        /// each step snaps, applies and shows guides the same way.
        /// </summary>
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (!(sender is Control edge))
                return;

            if (edge.Tag is not BorderSides border)
                return;

            if (e.Button == MouseButtons.Left && Parent != null)
            {
                Point position = Parent.PointToClient(Control.MousePosition);
                Rectangle proposedBounds = GetProposedBounds(position, border);
                WidgetSnapOperation operation = GetSnapOperation(border);
                bool gridSnap = border == BorderSides.Top ? LocationGridSnap : ResizeGridSnap;
                WidgetSnapResult snapResult = WidgetSnapHelper.Snap(Parent, this, proposedBounds, operation, gridSnap);
                Bounds = snapResult.Bounds;
                currentDragSmartSnapped = snapResult.HasSnap;
                UpdateSmartSnapGuides(snapResult);
            }
        }

        /// <summary>
        /// Wired to MouseDown. The offset is relative to the pressed edge label, and any stale snap
        /// state or guides from an earlier drag are dropped.
        /// </summary>
        private void Border_MouseClick(object sender, MouseEventArgs e)
        {
            mouseOffsetX = e.X;
            mouseoffsetY = e.Y;
            currentDragSmartSnapped = false;
            ClearSmartSnapGuides();
        }

        /// <summary>
        /// Same release rules as the telemetry path: skip grid snapping after a smart snap or a
        /// non-left button, and do nothing while GridSize is not positive.
        /// </summary>
        private void Border_MouseUp(object sender, MouseEventArgs e)
        {
            if (!(sender is Control edge))
                return;

            if (edge.Tag is not BorderSides border)
                return;

            bool dragSmartSnapped = currentDragSmartSnapped;
            currentDragSmartSnapped = false;
            ClearSmartSnapGuides();

            if (e.Button != MouseButtons.Left || dragSmartSnapped)
                return;

            if (!IsValidGridSize())
                return;

            if (border == BorderSides.Top && LocationGridSnap)
                Location = GetSnapLocation(Location, GridSize);
            else if (border == BorderSides.Left ||
                     border == BorderSides.Right ||
                     border == BorderSides.Bottom)
            {
                if (ResizeGridSnap)
                    Size = GetSnapSize(Size, GridSize);
            }
        }

        /// <summary>
        /// Returns bounds in parent coordinates. Left keeps the right edge fixed: with Left 100 and
        /// Width 150, dragging to X 80 gives X 80 and Width 170. Right and Bottom keep the top-left
        /// corner, and an unrecognised side returns the current bounds.
        /// </summary>
        private Rectangle GetProposedBounds(Point position, BorderSides border)
        {
            if (border == BorderSides.Top)
                return new Rectangle(position.X - mouseOffsetX, position.Y - mouseoffsetY, Width, Height);

            if (border == BorderSides.Left)
            {
                int right = Right;
                return new Rectangle(position.X, Top, right - position.X, Height);
            }

            if (border == BorderSides.Right)
                return new Rectangle(Left, Top, position.X - Left, Height);

            if (border == BorderSides.Bottom)
                return new Rectangle(Left, Top, Width, position.Y - Top);

            return Bounds;
        }

        /// <summary>
        /// Top and any other value, including None or a combination, map to Move.
        /// </summary>
        private WidgetSnapOperation GetSnapOperation(BorderSides border)
        {
            if (border == BorderSides.Left)
                return WidgetSnapOperation.ResizeLeft;

            if (border == BorderSides.Right)
                return WidgetSnapOperation.ResizeRight;

            if (border == BorderSides.Bottom)
                return WidgetSnapOperation.ResizeBottom;

            return WidgetSnapOperation.Move;
        }

        /// <summary>
        /// Guards every call to the grid-snap methods, whose modulo needs a non-zero grid size.
        /// </summary>
        private bool IsValidGridSize()
        {
            return GridSize > 0;
        }

        /// <summary>
        /// One overlay is reused across the moves of a drag and removed as soon as a step produces
        /// no snap.
        /// </summary>
        private void UpdateSmartSnapGuides(WidgetSnapResult snapResult)
        {
            if (snapResult.HasSnap && Parent != null)
            {
                snapGuideOverlay ??= new WidgetSnapGuideOverlay(Parent);
                snapGuideOverlay.Show(snapResult.GuideLines);
            }
            else
            {
                ClearSmartSnapGuides();
            }
        }

        private void ClearSmartSnapGuides()
        {
            if (snapGuideOverlay == null)
                return;

            snapGuideOverlay.Dispose();
            snapGuideOverlay = null;
        }

        /// <summary>
        /// Entering an edge sets its bit and leaving clears it: None^Top gives Top and the move
        /// cursor, then Top^Top gives None. If two bits are set at once, no case matches and the
        /// cursor stays default. In telemetry mode the edge stays transparent and the overlay is
        /// shown instead of toggling colours.
        /// </summary>
        private void Border_ToggleAttributes(object sender, EventArgs e)
        {
            if (!(sender is Control edge))
                return;

            if (edge.Tag is not BorderSides border)
                return;

            BorderSide ^= border; //Flip the bits for the hover over border

            edge.Cursor = Cursors.Default;
            switch (BorderSide)
            {
                case BorderSides.Left:
                case BorderSides.Right:
                    edge.Cursor = Cursors.VSplit;
                    break;
                case BorderSides.Bottom:
                    edge.Cursor = Cursors.HSplit;
                    break;
                case BorderSides.Top:
                    edge.Cursor = Cursors.SizeAll;
                    break;
            }

            if (chromeMode == WidgetChromeMode.TelemetryTile)
            {
                edge.BackColor = Color.Transparent;
                SetTelemetryChromeActive(true);
                return;
            }

            // Toggles between the border and highlight colours.
            if (edge.BackColor.Equals(BorderColor))
                edge.BackColor = EdgeSelectedColor;
            else
                edge.BackColor = BorderColor;
        }

        /// <summary>
        /// The colour is always stored. In telemetry mode the edges stay transparent, and the
        /// stored colour is used once framed chrome returns. An edge whose side equals BorderSide
        /// is skipped so a hovered edge keeps its highlight.
        /// </summary>
        public void SetBorderColor(Color color)
        {
            this.InvokeIfRequired(() =>
            {
                BorderColor = color;

                if (chromeMode == WidgetChromeMode.TelemetryTile)
                {
                    topEdge.BackColor = Color.Transparent;
                    bottomEdge.BackColor = Color.Transparent;
                    rightEdge.BackColor = Color.Transparent;
                    leftEdge.BackColor = Color.Transparent;
                    return;
                }

                if (topEdge.Tag is BorderSides topTag && topTag != BorderSide)
                    topEdge.BackColor = BorderColor;

                if (bottomEdge.Tag is BorderSides bottomTag && bottomTag != BorderSide)
                    bottomEdge.BackColor = BorderColor;

                if (rightEdge.Tag is BorderSides rightTag && rightTag != BorderSide)
                    rightEdge.BackColor = BorderColor;

                if (leftEdge.Tag is BorderSides leftTag && leftTag != BorderSide)
                    leftEdge.BackColor = BorderColor;
            });
        }

        /// <summary>
        /// Zero or negative turns off all grid snapping through IsValidGridSize.
        /// </summary>
        public virtual int GridSize { get; set; }
        private bool locationGridSnap;
        private bool resizeGridSnap;

        /// <summary>
        /// Both read and write run on the UI thread.
        /// </summary>
        public virtual bool LocationGridSnap
        {
            get
            {
                return this.InvokeIfRequired(() =>
                {
                    return locationGridSnap;
                });
            }
            set
            {
                this.InvokeIfRequired(() =>
                {
                    locationGridSnap = value;
                });
            }
        }

        public virtual bool ResizeGridSnap
        {
            get { return this.InvokeIfRequired(() => { return resizeGridSnap; }); }
            set { this.InvokeIfRequired(() => { resizeGridSnap = value; }); }
        }

        /// <summary>
        /// Snaps the current location to the grid when the grid size is positive.
        /// </summary>
        protected virtual void GridSnap_LocationChanged(object sender, MouseEventArgs e)
        {
            if (IsValidGridSize())
                Location = GetSnapLocation(Location, GridSize);
        }

        /// <summary>
        /// Snaps the current size to the grid when the grid size is positive.
        /// </summary>
        protected virtual void GridSnap_SizeChanged(object sender, MouseEventArgs e)
        {
            if (IsValidGridSize())
                Size = GetSnapSize(Size, GridSize);
        }

        /// <summary>
        /// Rounds each coordinate to the nearest grid multiple, with a remainder of half a step or
        /// more rounding up. With grid 10, 23 becomes 20 and 25 and 27 become 30. With grid 7 the
        /// half is 3, so a remainder of 3 already rounds up. A grid size of zero throws
        /// DivideByZeroException.
        /// </summary>
        public static Point GetSnapLocation(Point _location, int _gridSize)
        {
            int x = _location.X;
            int y = _location.Y;
            int rem = _location.X % _gridSize;

            if (rem < _gridSize / 2)
                x = x - rem;
            else
                x = x - rem + _gridSize;

            rem = _location.Y % _gridSize;

            if (rem < _gridSize / 2)
                y = y - rem;
            else
                y = y - rem + _gridSize;

            return new Point(x, y);
        }

        /// <summary>
        /// Same rounding as GetSnapLocation, applied to width and height: with grid 20, 142 becomes
        /// 140 and 150 becomes 160.
        /// </summary>
        public static Size GetSnapSize(Size _size, int _gridSize)
        {
            int width = _size.Width;
            int height = _size.Height;

            int rem = width % _gridSize;

            if (rem < _gridSize / 2)
                width = width - rem;
            else
                width = width - rem + _gridSize;

            rem = height % _gridSize;

            if (rem < _gridSize / 2)
                height = height - rem;
            else
                height = height - rem + _gridSize;

            return new Size(width, height);
        }

        //If true, the control was focused
        public virtual bool FocusControl()
        {
            // Calls Focus on the UI thread and returns its result.
            return this.InvokeIfRequired(() =>
            {
                return Focus();
            });
        }

        /// <summary>
        /// ContainsFocus is also true when a child control has the focus, not only the widget
        /// itself.
        /// </summary>
        public virtual bool HasOrContainsFocus()
        {
            return this.InvokeIfRequired(() =>
            {
                return ContainsFocus;
            });
        }
    }
}
