/*
 * Base WinForms control for dashboard widgets: a central panel framed by four thin label edges
 * that serve as move and resize handles, with a menu pinned to the panel's top-right corner. A
 * mouse-down on the widget or any child, including children added later, brings it to the front.
 * Dragging the top edge moves the widget and dragging the other edges resizes it, with optional
 * grid snapping. Save pushes a dirty DataModel to the protocol service and also runs whenever
 * focus leaves the widget. OnBorderColorChange colours the edges, and green reverts to transparent
 * after three seconds through a thread-pool timer.
 */
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Log;
using FENLAVIK.Models;
using FENLAVIK.Models.Events;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets
{
    public class Widget : UserControl, IWidget
    {
        /// <summary>
        /// Bit flags, so BorderSide can XOR a side in on mouse enter and out again on mouse leave.
        /// </summary>
        [Flags]
        public enum BorderSides
        {
            None = 0,
            Left = 1 << 0,
            Right = 1 << 1,
            Top = 1 << 2,
            Bottom = 1 << 3
        }

        protected static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// One-shot timer that resets a green border; it is created idle and only armed by
        /// OnBorderColorChange.
        /// </summary>
        private System.Threading.Timer edgeColorTimer;

        /// <summary>
        /// Press position captured on mouse-down on an edge, in that edge's coordinates, and
        /// subtracted while dragging the top edge so the grabbed point stays under the cursor.
        /// </summary>
        private int mouseOffsetX;
        private int mouseoffsetY;

        private Color DefaultEdgeDeselectedColor = Color.Transparent;
        private Color DefaultEdgeSelectedColor = Color.SteelBlue;

        /// <summary>
        /// Current status colour of the edges; Border_ToggleAttributes uses it to tell an unhovered
        /// edge from a highlighted one.
        /// </summary>
        private Color BorderColor = Color.Transparent;
        protected ErrorProvider markError = new ErrorProvider();

        private bool locationGridSnap;
        private bool resizeGridSnap;

        public static Color ApplicationBorderColor { get; set; } = Color.FromArgb(255, 78, 78, 78);
        public static Color ApplicationBackColor { get; set; } = Color.FromArgb(255, 51, 51, 55);

        public virtual event EventHandler WidgetShowMenu;
        public virtual event EventHandler WidgetSaving;
        public virtual event EventHandler WidgetSaved;
        public virtual event EventHandler WidgetClosing;
        public virtual event EventHandler WidgetClosed;

        /// <summary>
        /// Bound in the constructor to the protocol service's handler, so OnDataChange forwards
        /// model changes there.
        /// </summary>
        protected event EventHandler<DataModelChangedEventArgs> DataChange;

        public DataModel DataModel { get; protected set; }
        public virtual int GridSize { get; set; } = Properties.Settings.Default.GridSize;

        public Widget()
        {
            InitializeComponent();

            // Needs the application model and its protocol service to exist before any widget is
            // constructed.
            DataChange = new EventHandler<DataModelChangedEventArgs>(
                FENLAVIK.Controllers.ApplicationModel.GetInst().ProtocolService.DataModelWidgetChangedHandler);

            BackColor = Widget.ApplicationBorderColor;
            mainContainer.BackColor = Widget.ApplicationBackColor;
            mainContainer.Parent = this;

            // Walks the whole control tree now; the ControlAdded hook keeps later children covered
            // too.
            AddControlEventHandlers(this);

            // Created with no due time, so the callback does not run until edgeColorTimer.Change
            // is called.
            edgeColorTimer = new System.Threading.Timer(borderColorTimeout);
            // The Tag on each edge tells the shared border handlers which side raised an event.
            topEdge.Tag = BorderSides.Top;
            bottomEdge.Tag = BorderSides.Bottom;
            rightEdge.Tag = BorderSides.Right;
            leftEdge.Tag = BorderSides.Left;
            topEdge.BackColor = DefaultEdgeDeselectedColor;
            bottomEdge.BackColor = DefaultEdgeDeselectedColor;
            rightEdge.BackColor = DefaultEdgeDeselectedColor;
            leftEdge.BackColor = DefaultEdgeDeselectedColor;

            AddBorderEventHandlers(topEdge);
            AddBorderEventHandlers(bottomEdge);
            AddBorderEventHandlers(rightEdge);
            AddBorderEventHandlers(leftEdge);

            mainContainer.SizeChanged += new EventHandler(MainContainer_SizeChanged);

            Load += new EventHandler(Widget_Load);
            // Losing focus saves the widget, so a dirty model is stored without pressing the save
            // button.
            Leave += Widget_Leave;
            WidgetMenu.MenuButton.Click += new EventHandler(MenuButton_Click);
            WidgetMenu.SaveButton.Click += new EventHandler(SaveButon_Click);
            WidgetMenu.CloseButton.Click += new EventHandler(CloseButton_Click);
            WidgetMenu.Resize += WidgetMenu_Resize;
        }

        /// <summary>
        /// Explicit IWidget members forward to the control's own Size and Location.
        /// </summary>
        System.Drawing.Size IWidget.Size { get { return this.Size; } set { this.Size = value; } }
        System.Drawing.Point IWidget.Location { get { return this.Location; } set { this.Location = value; } }

        public Control GetControl()
        {
            return this;
        }

        protected void OnWidgetShowMenu(EventArgs e)
        {
            // The passed args are ignored; subscribers always receive fresh EventArgs.
            WidgetShowMenu?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Order is fixed: WidgetClosing, then disposal, then WidgetClosed, so WidgetClosed
        /// handlers see an already disposed control.
        /// </summary>
        public void Close()
        {
            OnWidgetClosing(EventArgs.Empty);
            OnWidgetClose(EventArgs.Empty);
            OnWidgetClosed(EventArgs.Empty);
        }

        protected void OnWidgetClosed(EventArgs e)
        {
            WidgetClosed?.Invoke(this, EventArgs.Empty);
        }

        protected void OnWidgetClosing(EventArgs e)
        {
            WidgetClosing?.Invoke(this, EventArgs.Empty);
        }

        protected void OnWidgetClose(EventArgs e)
        {
            // Disposal is marshalled to the UI thread in case Close is called from another thread.
            this.InvokeIfRequired(new Action(() =>
            {
                Dispose();
            }));
        }

        public virtual void Save()
        {
            OnWidgetSaving(EventArgs.Empty);
            OnWidgetSave(EventArgs.Empty);
            OnWidgetSaved(EventArgs.Empty);
        }

        protected void OnWidgetSaving(EventArgs e)
        {
            WidgetSaving?.Invoke(this, new EventArgs());
        }

        protected void OnWidgetSave(EventArgs e)
        {
            // Nothing is stored unless a model is attached and reports NVMDirty.
            if (DataModel != null && DataModel.NVMDirty)
            {
                FENLAVIK.Controllers.ApplicationModel.GetInst().ProtocolService.DataRequestStore(DataModel);
            }
        }

        protected void OnWidgetSaved(EventArgs e)
        {
            WidgetSaved?.Invoke(this, new EventArgs());
        }

        protected void OnDataChange(DataModelChangedEventArgs ev)
        {
            DataChange?.Invoke(this, ev);
        }

        /// <summary>
        /// Empty hook for subclasses to redraw on model change.
        /// </summary>
        public virtual void OnWidgetRefresh(DataModelChangedEventArgs e)
        {

        }


        #region WidgetMenu
        private void MenuButton_Click(object sender, EventArgs e)
        {
            OnWidgetShowMenu(e);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SaveButon_Click(object sender, EventArgs e)
        {
            // Calls OnWidgetSave directly, so the menu's save button does not raise WidgetSaving
            // or WidgetSaved, unlike Save.
            OnWidgetSave(e);
        }

        protected void WidgetMenuAdjustLocation()
        {
            this.InvokeIfRequired(new Action(() =>
            {
                // Pins the menu to the top-right corner: with a 142-pixel panel and a 106-pixel
                // menu it sits at X 36.
                WidgetMenu.Location = new Point(mainContainer.Width - WidgetMenu.Width, 0);
                WidgetMenu.BringToFront();
            }));
        }

        private void WidgetMenu_Resize(object sender, EventArgs e)
        {
            WidgetMenuAdjustLocation();
        }

        private void MainContainer_SizeChanged(object sender, EventArgs e)
        {
            WidgetMenuAdjustLocation();
        }

        #endregion

        #region GridSnap

        public virtual bool LocationGridSnap
        {
            get { return locationGridSnap; }
            set
            {
                // Handlers are only added or removed on a real change, so setting the same value
                // twice cannot double-subscribe.
                if (value != locationGridSnap)
                {
                    if (value)
                    {
                        MouseUp += GridSnap_MouseUp;
                        topEdge.MouseUp += GridSnap_MouseUp;
                    }
                    else
                    {
                        MouseUp -= GridSnap_MouseUp;
                        topEdge.MouseUp -= GridSnap_MouseUp;
                    }

                    locationGridSnap = value;
                }
            }
        }

        public virtual bool ResizeGridSnap
        {
            get { return resizeGridSnap; }
            set
            {
                if (value != resizeGridSnap)
                {
                    // Setting Size in the handler raises SizeChanged again, but an already snapped
                    // size has a remainder of zero, so the second pass leaves it as it is.
                    if (value)
                        SizeChanged += GridSnap_SizeChanged;
                    else
                        SizeChanged -= GridSnap_SizeChanged;

                    resizeGridSnap = value;
                }
            }
        }

        private void GridSnap_MouseUp(object sender, MouseEventArgs e)
        {
            // Snaps on release of a drag, via the widget itself or its top edge.
            Location = GetSnapLocation(Location, GridSize);
        }

        private void GridSnap_SizeChanged(object sender, EventArgs e)
        {
            Size = GetSnapSize(Size, GridSize);
        }

        /// <summary>
        /// Rounds each coordinate to the nearest multiple of the grid size: with grid 10, X 23 has
        /// remainder 3 &lt; 5 and becomes 20, while X 27 has remainder 7 and becomes 30. A grid
        /// size of 0 throws DivideByZeroException.
        /// </summary>
        public static Point GetSnapLocation(Point _location, int _gridSize)
        {
            int _x = _location.X, _y = _location.Y;
            // For negative coordinates C# gives a negative remainder, which is always below half
            // the grid, so -7 becomes 0.
            int _temp = _location.X % _gridSize;
            if (_temp < _gridSize / 2)
                _x -= _temp;
            else
                _x = _x - _temp + _gridSize;

            _temp = _location.Y % _gridSize;
            if (_temp < _gridSize / 2)
                _y -= _temp;
            else
                _y = _y - _temp + _gridSize;
            return new Point(_x, _y);
        }

        /// <summary>
        /// Same nearest-multiple rounding as GetSnapLocation, applied to width and height: width
        /// 146 with grid 20 has remainder 6 &lt; 10 and becomes 140.
        /// </summary>
        public static Size GetSnapSize(Size _size, int _gridSize)
        {
            int _width = _size.Width, _height = _size.Height;
            int _temp = _width % _gridSize;
            if (_temp < _gridSize / 2)
                _width -= _temp;
            else
                _width = _width - _temp + _gridSize;

            _temp = _height % _gridSize;
            if (_temp < _gridSize / 2)
                _height -= _temp;
            else
                _height = _height - _temp + _gridSize;
            return new Size(_width, _height);
        }

        #endregion

        #region Widget

        #region Move, Lift into Front

        private void Widget_Leave(object sender, EventArgs e)
        {
            Save();
        }

        private void Widget_Load(object sender, EventArgs e)
        {
            WidgetMenuAdjustLocation();
        }

        /// <summary>
        /// Recursive, so every nested control gets the handlers; children added later are handled
        /// through ControlAdded.
        /// </summary>
        private void AddControlEventHandlers(Control c)
        {
            c.ControlAdded += Widget_ControlAdded;
            c.ControlRemoved += Widget_ControlRemoved;
            c.MouseDown += Widget_MouseDown;

            foreach (Control childC in c.Controls)
            {
                AddControlEventHandlers(childC);
            }
        }

        private void RemoveControlEventHandlers(Control c)
        {
            c.ControlAdded -= Widget_ControlAdded;
            c.ControlRemoved -= Widget_ControlRemoved;
            c.MouseDown -= Widget_MouseDown;

            foreach (Control childC in c.Controls)
            {
                RemoveControlEventHandlers(childC);
            }
        }

        /// <summary>
        ///     Resets event handlers of the controls within the widget
        /// </summary>
        protected void Widget_ControlRemoved(object sender, ControlEventArgs e)
        {
            // Unhooks the removed control and all of its children so they no longer lift this
            // widget.
            RemoveControlEventHandlers(e.Control);
        }

        /// <summary>
        ///     Resets event handlers of the controls within the widget
        /// </summary>
        protected void Widget_ControlAdded(object sender, ControlEventArgs e)
        {
            AddControlEventHandlers(e.Control);
        }

        /// <summary>
        ///     Lift the component to the front on mouse click
        /// </summary>
        private void Widget_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a widget that is not already in front gets raised and focused.
            if (!this.IsInFront())
            {
                BringToFront();

                // Buttons are left to take the click themselves, without focus moving to the
                // widget.
                if (!(sender is Button))
                    Focus();
            }
        }

        #endregion

        #region Resize

        /// <summary>
        /// XOR accumulation of the edges under the mouse; it equals a single side while exactly one
        /// edge is hovered.
        /// </summary>
        private BorderSides BorderSide { get; set; }

        private void AddBorderEventHandlers(Control c)
        {
            c.MouseEnter += Border_ToggleAttributes;
            c.MouseLeave += Border_ToggleAttributes;
            c.MouseDown += Border_MouseClick;
            c.MouseMove += Border_MouseMove;
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            Control c = sender as Control;
            if (c != null)
            {
                // An edge whose Tag is not a BorderSides value is ignored.
                BorderSides side = c.Tag is BorderSides ? (BorderSides)c.Tag : BorderSides.None;

                if (side != BorderSides.None && e.Button == MouseButtons.Left && Parent != null)
                {
                    // Cursor in the parent's coordinates. The right and bottom branches simplify
                    // to the cursor minus the widget's origin: with Location.X 100 and the cursor
                    // at 350 the width becomes 250.
                    Point relative = Parent.PointToClient(Cursor.Position);

                    if (side == BorderSides.Top)
                        Location = new Point(relative.X - mouseOffsetX, relative.Y - mouseoffsetY);
                    else if (side == BorderSides.Left)
                    {
                        // Moving the left edge shifts the origin and shrinks the width by the same
                        // amount, so the right edge stays put: width 200 at X 100 with the cursor
                        // at 120 gives width 180 at X 120, right edge still at 300.
                        Size = new Size(Size.Width - (relative.X - Location.X), Size.Height);
                        Location = new Point(relative.X, Location.Y);
                    }
                    else if (side == BorderSides.Right)
                        Size = new Size(Size.Width + (relative.X - Location.X - Size.Width), Size.Height);
                    else if (side == BorderSides.Bottom)
                        Size = new Size(Size.Width, Size.Height + (relative.Y - Location.Y - Size.Height));
                }
            }
        }

        /// <summary>
        /// Bound to MouseDown despite its name; it records the offset used by the top-edge drag.
        /// </summary>
        private void Border_MouseClick(object sender, MouseEventArgs e)
        {
            mouseOffsetX = e.X;
            mouseoffsetY = e.Y;
        }

        private void Border_ToggleAttributes(object sender, EventArgs e)
        {
            Control c = sender as Control;
            if (c != null)
            {
                BorderSides side = c.Tag is BorderSides ? (BorderSides)c.Tag : BorderSides.None;

                if (side != BorderSides.None)
                {
                    // Entering an edge sets its bit and leaving clears it, so BorderSide only
                    // matches a single case below while the mouse is over one edge.
                    BorderSide = BorderSide ^ side;

                    c.Cursor = Cursors.Default;

                    // Left and right show a vertical split cursor, bottom a horizontal one, top a
                    // move cursor; any other value keeps the default.
                    switch (BorderSide)
                    {
                        case BorderSides.Left:
                        case BorderSides.Right:
                            c.Cursor = Cursors.VSplit;
                            break;
                        case BorderSides.Bottom:
                            c.Cursor = Cursors.HSplit;
                            break;
                        case BorderSides.Top:
                            c.Cursor = Cursors.SizeAll;
                            break;
                    }

                    // Swaps the edge between the status colour and the highlight colour on each
                    // enter and leave.
                    if (c.BackColor.Equals(BorderColor))
                        c.BackColor = DefaultEdgeSelectedColor;
                    else
                        c.BackColor = BorderColor;
                }
            }
        }
        #endregion


        #region Color
        /// <summary>
        /// Runs on a thread-pool thread; IsDisposed is checked again inside the UI call because
        /// disposal can happen in between.
        /// </summary>
        private void borderColorTimeout(object stateInfo)
        {
            // This runs on a thread-pool thread. When not disposed, it sets the edge colours
            // on the UI thread.
            if (IsDisposed)
                return;

            this.InvokeIfRequired(new Action(() =>
            {
                // Only a border that is still green is reset, so a colour set after the green one
                // survives the timeout.
                if (!IsDisposed && BorderColor == Color.Green)
                {
                    SetBorderColor(DefaultEdgeDeselectedColor);
                }
            }));
        }

        /// <summary>
        /// Recolours each edge except the one equal to BorderSide, so a hovered edge keeps its
        /// highlight until the mouse leaves it.
        /// </summary>
        public void SetBorderColor(Color edgeColor)
        {
            BorderColor = edgeColor;

            BorderSides side;
            if (topEdge.Tag is BorderSides)
                side = (BorderSides)topEdge.Tag;
            else
                side = BorderSides.None;

            if (side != BorderSides.None && side != BorderSide)
                topEdge.BackColor = BorderColor;

            if (bottomEdge.Tag is BorderSides)
                side = (BorderSides)bottomEdge.Tag;
            else
                side = BorderSides.None;

            if (side != BorderSides.None && side != BorderSide)
                bottomEdge.BackColor = BorderColor;

            if (rightEdge.Tag is BorderSides)
                side = (BorderSides)rightEdge.Tag;
            else
                side = BorderSides.None;

            if (side != BorderSides.None && side != BorderSide)
                rightEdge.BackColor = BorderColor;

            if (leftEdge.Tag is BorderSides)
                side = (BorderSides)leftEdge.Tag;
            else
                side = BorderSides.None;

            if (side != BorderSides.None && side != BorderSide)
                leftEdge.BackColor = BorderColor;
        }

        public void OnBorderColorChange(Color color)
        {
            // Status colours are ignored unless the device is connected.
            if (FENLAVIK.Controllers.ApplicationModel.GetInst().ProtocolService.DeviceStatus != Comms.DeviceStatus.CONNECTED)
                return;

            this.InvokeIfRequired(new Action(() =>
            {
                SetBorderColor(color);
                leftEdge.Refresh();
                rightEdge.Refresh();
                topEdge.Refresh();
                bottomEdge.Refresh();
            }));

            // Due time 3000 ms with period -1 fires once; each new green call restarts the
            // three-second wait.
            if (color == Color.Green)
                edgeColorTimer.Change(3000, -1);
        }
        #endregion
        #endregion

        #region Designer

        private System.ComponentModel.IContainer components;
        private Label bottomEdge;
        private Label topEdge;
        private Label rightEdge;
        private Label leftEdge;
        protected Panel mainContainer;
        protected WidgetMenu WidgetMenu;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds four 4-pixel Labels docked to each side as edges, with mainContainer filling the
        /// rest and holding WidgetMenu.
        /// </summary>
        private void InitializeComponent()
        {
            this.bottomEdge = new Label();
            this.topEdge = new Label();
            this.rightEdge = new Label();
            this.leftEdge = new Label();
            this.mainContainer = new Panel();
            this.WidgetMenu = new WidgetMenu();
            this.mainContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // bottomEdge
            // 
            this.bottomEdge.BackColor = Color.Gray;
            this.bottomEdge.Dock = DockStyle.Bottom;
            this.bottomEdge.FlatStyle = FlatStyle.Flat;
            this.bottomEdge.Location = new Point(4, 146);
            this.bottomEdge.Margin = new Padding(0);
            this.bottomEdge.Name = "bottomEdge";
            this.bottomEdge.Size = new Size(142, 4);
            this.bottomEdge.TabIndex = 12;
            // 
            // topEdge
            // 
            this.topEdge.BackColor = Color.Gray;
            this.topEdge.Dock = DockStyle.Top;
            this.topEdge.FlatStyle = FlatStyle.Flat;
            this.topEdge.Location = new Point(4, 0);
            this.topEdge.Margin = new Padding(0);
            this.topEdge.Name = "topEdge";
            this.topEdge.Size = new Size(142, 4);
            this.topEdge.TabIndex = 11;
            // 
            // rightEdge
            // 
            this.rightEdge.BackColor = Color.Gray;
            this.rightEdge.Dock = DockStyle.Right;
            this.rightEdge.FlatStyle = FlatStyle.Flat;
            this.rightEdge.Location = new Point(146, 0);
            this.rightEdge.Margin = new Padding(0);
            this.rightEdge.Name = "rightEdge";
            this.rightEdge.Size = new Size(4, 150);
            this.rightEdge.TabIndex = 10;
            // 
            // leftEdge
            // 
            this.leftEdge.BackColor = Color.Gray;
            this.leftEdge.Dock = DockStyle.Left;
            this.leftEdge.FlatStyle = FlatStyle.Flat;
            this.leftEdge.Location = new Point(0, 0);
            this.leftEdge.Margin = new Padding(0);
            this.leftEdge.Name = "leftEdge";
            this.leftEdge.Size = new Size(4, 150);
            this.leftEdge.TabIndex = 9;
            // 
            // mainContainer
            // 
            this.mainContainer.Controls.Add(this.WidgetMenu);
            this.mainContainer.Dock = DockStyle.Fill;
            this.mainContainer.Location = new Point(4, 4);
            this.mainContainer.Name = "mainContainer";
            this.mainContainer.Size = new Size(142, 142);
            this.mainContainer.TabIndex = 13;
            // 
            // WidgetMenu
            // 
            this.WidgetMenu.AutoSize = true;
            this.WidgetMenu.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.WidgetMenu.Location = new Point(36, 0);
            this.WidgetMenu.Name = "WidgetMenu";
            this.WidgetMenu.Size = new Size(106, 22);
            this.WidgetMenu.TabIndex = 0;
            // 
            // Widget
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.mainContainer);
            this.Controls.Add(this.bottomEdge);
            this.Controls.Add(this.topEdge);
            this.Controls.Add(this.rightEdge);
            this.Controls.Add(this.leftEdge);
            this.Name = "BasicWidget";
            this.mainContainer.ResumeLayout(false);
            this.mainContainer.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
