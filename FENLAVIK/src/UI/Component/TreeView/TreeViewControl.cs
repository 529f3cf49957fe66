/*
 * Hosts a WinForms tree under a search box and keeps its own list of root wrapper nodes, so the
 * tree's roots can be rebuilt from that list whenever a filter is applied or cleared. Adding,
 * clearing and filtering nodes are handed to a shared task dispatcher. Check, expand, collapse and
 * double-click events are passed on to the wrapper stored in each node's Tag. Search text changes
 * are raised to listeners as SearchTextChanged, and while a search is non-empty the
 * expand/collapse handlers are detached so that expansion done for filtering is not remembered. A
 * derived control can turn on the primary navigation style, which owner-draws every row, hides the
 * native scroll bar behind a styled one kept in step with the tree's TopNode, and shows a label
 * when the tree has no roots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.Util.Log;
using FENLAVIK.UI.Forms.Common;

namespace FENLAVIK.UI.Component.TreeView
{
    public class TreeViewControl : UserControl, ITreeViewView
    {
        /// <summary>
        /// Native call used only to hide the tree's own vertical scroll bar when the styled
        /// navigation scroll bar takes its place.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

        private static ILogger Logger = LogRepository.Instance["Core"];
        /// <summary>
        /// Shared dispatcher that runs the tree work of Filter, BeginUpdate, EndUpdate, ClearNodes
        /// and AddNode.
        /// </summary>
        private static TaskDispatcher TaskDispatcher = TaskDispatcherRegistry.INSTANCE.GetLowSpeedDispatcher();

        /// <summary>
        /// Root wrappers in insertion order. Unlike treeView.Nodes, this list keeps roots that the
        /// current filter hides, so UI_Filter can rebuild the visible roots from it each time.
        /// </summary>
        private List<TreeNode.IBasicTreeNode<object>> Nodes = new List<TreeNode.IBasicTreeNode<object>>();
        /// <summary>
        /// Last filter given to UI_Filter. Null means no filter, which also selects the
        /// remembered-expansion path and the "No DEF loaded" empty-state text.
        /// </summary>
        private Func<System.Windows.Forms.TreeNode, bool> FilterFunc = null;
        private Func<Xml.Model.Net.Resources.DEFFileInfo, Xml.Model.Net.Resources.DEFFileInfo, bool> DEFFilterFunc = null;

        private System.Windows.Forms.Label emptyStateLabel;
        /// <summary>
        /// Row under the mouse pointer in navigation style. It is drawn with the hover pill and
        /// repainted whenever it changes.
        /// </summary>
        private System.Windows.Forms.TreeNode hotNode;
        /// <summary>
        /// Set by EnablePrimaryNavigationStyle. It gates custom drawing, the chevron mouse
        /// handling, the empty-state label and scroll-bar syncing.
        /// </summary>
        private bool primaryNavigationStyle;
        private System.Drawing.Font navigationItemFont;
        private System.Drawing.Font navigationCategoryFont;
        private System.Drawing.Font navigationCountFont;
        private ScrollBar.StyledVScrollBar navigationVScrollBar;
        /// <summary>
        /// Flattened list of rows reachable through expansion, from top to bottom. The styled bar's
        /// value is an index into this list, so it is rebuilt before each use of the bar.
        /// </summary>
        private List<System.Windows.Forms.TreeNode> navigationVisibleNodes = new List<System.Windows.Forms.TreeNode>();
        /// <summary>
        /// True while a sync is queued with BeginInvoke, so a burst of expand, select and resize
        /// events leads to a single sync.
        /// </summary>
        private bool navigationScrollSyncPending;
        /// <summary>
        /// Set while SyncNavigationScrollBar adjusts the bar, so NavigationVScrollBar_ValueChanged
        /// does not move TopNode in response to that adjustment.
        /// </summary>
        private bool syncingNavigationScrollBar;
        /// <summary>
        /// Bar code given to ShowScrollBar so that only the vertical scroll bar is affected.
        /// </summary>
        private const int SB_VERT = 1;

        private System.ComponentModel.IContainer components;

        protected CustomTreeView treeView;

        private System.Windows.Forms.ImageList ImageList
        {
            get => this.treeView.ImageList;
        }

        [DefaultValue("false")]
        public bool CheckBoxes
        {
            get
            {
                return this.InvokeIfRequired(() => treeView.CheckBoxes);
            }
            set
            {
                this.InvokeIfRequired(() => { treeView.CheckBoxes = value; });
            }
        }

        [DefaultValue("true")]
        public bool SearchTextVisible
        {
            get
            {
                return this.InvokeIfRequired(() => searchTextBox.Visible);
            }
            set
            {
                this.InvokeIfRequired(() => { searchTextBox.Visible = value; });
            }
        }

        [DefaultValue("Type here to search ...")]
        public string SearchText
        {
            get
            {
                return this.InvokeIfRequired(() => this.searchTextBox.Text);
            }
            set
            {
                this.InvokeIfRequired(() =>
                {
                    // Detaching the handler makes a programmatic text change silent: it raises no
                    // SearchTextChanged event and does not switch search mode.
                    searchTextBox.TextChanged -= searchTextBox_TextChanged;
                    searchTextBox.Text = value;
                    searchTextBox.TextChanged += searchTextBox_TextChanged;
                });
            }
        }

        /// <summary>
        /// True from the first non-empty search text until the text is emptied again; during that
        /// span the expand/collapse handlers are detached.
        /// </summary>
        private bool searchMode;

        public event EventHandler<string> SearchTextChanged;

        protected Component.Generic.TextBox.PlaceholderTextBox searchTextBox;

        public System.Windows.Forms.TreeView TreeView
        {
            get => treeView;
        }

        public TreeViewControl()
        {

            InitializeComponent();
            ThemeApplicator.ApplyNavigationTree(this.treeView, this.searchTextBox);

            // These handlers pass native tree events on to the wrapper in each node's Tag. The
            // expand/collapse pair is later detached and reattached by searchTextBox_TextChanged.
            this.treeView.NodeMouseDoubleClick += TreeView_NodeMouseDoubleClick;
            this.treeView.AfterExpand += TreeView_AfterExpand;
            this.treeView.AfterCollapse += TreeView_AfterCollapse;
            this.treeView.AfterCheck += TreeView_AfterCheck;
            this.treeView.BeforeCheck += TreeView_BeforeCheck;
        }

        /// <summary>
        /// Switches to the owner-drawn navigation look: it restyles the search box and tree,
        /// creates the fonts, the styled scroll bar and the empty-state label, and then positions
        /// the bar and label. Layout is suspended so that the many property changes cause a single
        /// layout pass in the finally block.
        /// </summary>
        protected void EnablePrimaryNavigationStyle()
        {
            this.primaryNavigationStyle = true;
            this.SuspendLayout();
            try
            {
                // The wider right padding (18) leaves a strip beside the tree, and
                // PositionNavigationScrollBar centres the styled bar inside that strip.
                this.Padding = new System.Windows.Forms.Padding(8, 8, 18, 8);
                this.BackColor = Theme.NavigationBack;

                this.searchTextBox.Dock = DockStyle.Top;
                this.searchTextBox.Height = 24;
                this.searchTextBox.Margin = Padding.Empty;
                this.searchTextBox.PlaceholderText = "Search...";
                this.searchTextBox.PlaceholderTextColor = Theme.NavigationMutedText;
                this.searchTextBox.BackColor = Theme.NavigationSearchBack;
                this.searchTextBox.ForeColor = Theme.TextSecondary;
                this.searchTextBox.BorderStyle = BorderStyle.FixedSingle;

                // These fonts are created here and released in Dispose.
                this.navigationItemFont = Theme.UiFont(8.25f, System.Drawing.FontStyle.Regular);
                this.navigationCategoryFont = Theme.UiBoldFont(8.25f);
                this.navigationCountFont = Theme.UiFont(7.75f, System.Drawing.FontStyle.Regular);

                // OwnerDrawAll sends every row through TreeView_DrawNode. Native lines and
                // plus/minus glyphs are turned off because DrawChevron draws the expander instead.
                this.treeView.DrawMode = TreeViewDrawMode.OwnerDrawAll;
                this.treeView.ShowLines = false;
                this.treeView.ShowPlusMinus = false;
                this.treeView.ShowRootLines = false;
                this.treeView.HotTracking = false;
                this.treeView.Indent = Theme.NavigationIndent;
                this.treeView.ItemHeight = Theme.NavigationRowHeight;
                this.treeView.BackColor = Theme.NavigationBack;
                this.treeView.ForeColor = Theme.NavigationItemText;
                this.treeView.DrawNode += TreeView_DrawNode;
                this.treeView.MouseMove += TreeView_MouseMove;
                this.treeView.MouseLeave += TreeView_MouseLeave;
                this.treeView.MouseDown += TreeView_MouseDown;
                this.treeView.Resize += TreeView_Resize;
                this.treeView.HandleCreated += TreeView_HandleCreated;
                // Wheel input arrives through ManagedMouseWheel, so
                // ScrollNavigationTreeByWheelDelta can move TopNode by whole rows without the
                // native scroll bar.
                this.treeView.UseManagedMouseWheelScrolling = true;
                this.treeView.ManagedMouseWheel += TreeView_MouseWheel;
                this.treeView.AfterSelect += TreeView_AfterSelect;
                this.treeView.KeyUp += TreeView_KeyUp;

                // Starts hidden; SyncNavigationScrollBar shows it only when the rows do not all
                // fit.
                this.navigationVScrollBar = new ScrollBar.StyledVScrollBar
                {
                    Visible = false,
                    TabStop = false
                };
                this.navigationVScrollBar.ValueChanged += NavigationVScrollBar_ValueChanged;
                this.Controls.Add(this.navigationVScrollBar);

                this.emptyStateLabel = new System.Windows.Forms.Label
                {
                    AutoSize = false,
                    BackColor = Theme.NavigationBack,
                    ForeColor = Theme.NavigationMutedText,
                    Font = this.navigationItemFont,
                    TextAlign = System.Drawing.ContentAlignment.TopCenter,
                    Padding = new Padding(8, 36, 8, 0),
                    Visible = false
                };
                this.Controls.Add(this.emptyStateLabel);
                this.PositionEmptyStateLabel();
                this.PositionNavigationScrollBar();
                // Keeps the bar above the other child controls in z-order.
                this.navigationVScrollBar.BringToFront();
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Recursively check all child node if parent is checked
        /// </summary>
        private void CheckAllChildNodes(System.Windows.Forms.TreeNode treeNode, bool nodeChecked)
        {
            // Depth-first: each child is set before its own children. Setting Checked in code
            // raises AfterCheck with action Unknown, so TreeView_AfterCheck does not start another
            // cascade from these nodes.
            foreach (System.Windows.Forms.TreeNode node in treeNode.Nodes)
            {
                node.Checked = nodeChecked;
                CheckAllChildNodes(node, nodeChecked);
            }
        }

        private void TreeView_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            // Only nodes whose Tag holds an IBasicTreeNode<object> are forwarded; any other node
            // is left alone.
            var treeNode = e.Node.Tag as TreeNode.IBasicTreeNode<object>;
            if (treeNode != null)
                treeNode.FireBeforeCheck(e.Action);
        }

        /// <summary>
        /// This event is used to invoke auto check each child node  if the user checks the parent node
        /// </summary>
        private void TreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            var treeNode = e.Node.Tag as TreeNode.IBasicTreeNode<object>;
            if (treeNode != null)
            {
                treeNode.FireAfterCheck(e.Action);
                // A user check by mouse or keyboard passes the new state to every descendant.
                // Changes made in code, including those made by the cascade itself, arrive as
                // Unknown and stop here.
                if (e.Action != TreeViewAction.Unknown)
                    CheckAllChildNodes(e.Node, e.Node.Checked);
            }
        }

        private void TreeView_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            var treeNode = e.Node.Tag as TreeNode.IBasicTreeNode<object>;
            // UI_Filter restores this remembered state when the filter is cleared.
            if (treeNode != null)
                treeNode.ShouldBeExpanded = false;
            // Collapsing changes how many rows are visible, so the styled bar's range has to be
            // recomputed.
            this.ScheduleNavigationScrollSync();
        }

        private void TreeView_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            var treeNode = e.Node.Tag as TreeNode.IBasicTreeNode<object>;
            if (treeNode != null)
                treeNode.ShouldBeExpanded = true;
            this.ScheduleNavigationScrollSync();
        }

        private void TreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var treeNode = e.Node.Tag as TreeNode.IBasicTreeNode<object>;
            if (treeNode != null)
                treeNode.FireDoubleClick();
        }

        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            // Entering search mode removes the expand/collapse handlers, so the expansion that
            // filtering applies is not stored as ShouldBeExpanded.
            if (!string.IsNullOrEmpty(searchTextBox.Text) && !searchMode)
            {
                searchMode = true;
                treeView.AfterExpand -= TreeView_AfterExpand;
                treeView.AfterCollapse -= TreeView_AfterCollapse;
            }

            try
            {
                // A listener's exception is logged and swallowed so that the search-mode
                // bookkeeping below still runs.
                SearchTextChanged?.Invoke(this, searchTextBox.Text);
            }
            catch (Exception ex)
            {
                Logger.LogError("DataModelTreeViewControl:searchTextBox_TextChanged:Exception:" + ex.ToString());
            }

            // The handlers are reattached only after listeners have been called with the empty
            // text.
            if (string.IsNullOrEmpty(searchTextBox.Text) && searchMode)
            {
                this.treeView.AfterExpand += TreeView_AfterExpand;
                this.treeView.AfterCollapse += TreeView_AfterCollapse;
                searchMode = false;
            }
        }

        /// <summary>
        /// Rebuilds the tree's roots from Nodes, letting each wrapper's Filter decide whether its
        /// root is shown; the work is wrapped in BeginUpdate/EndUpdate so the tree repaints once.
        /// Example: with roots A, B and C, where only B's Filter returns true under an active
        /// filter, the tree ends with B alone, expanded, and the empty-state label stays hidden.
        /// </summary>
        private void UI_Filter(Func<System.Windows.Forms.TreeNode, bool> filter)
        {
            this.FilterFunc = filter;

            // After disposal the rebuild is skipped, although FilterFunc has already been stored.
            if (!this.IsDisposed)
            {
                this.treeView.BeginUpdate();
                this.treeView.Nodes.Clear();

                foreach (var node in Nodes)
                {
                    if (node.Filter(false, this.FilterFunc))
                        this.TreeView.Nodes.Add(node.TreeNode);

                    // With a filter active, every root is expanded so matches are visible. Without
                    // one, each root goes back to its remembered ShouldBeExpanded state.
                    if (this.FilterFunc != null)
                        node.TreeNode.Expand();
                    else
                    {
                        if (node.ShouldBeExpanded)
                            node.TreeNode.Expand();
                        else
                            node.TreeNode.Collapse();
                    }
                }

                // Runs after the rebuild so the label reflects the filtered root count and shows
                // "No matching items" when a filter is set.
                this.UpdateEmptyState();
                this.treeView.EndUpdate();
                this.ScheduleNavigationScrollSync();
            }
        }

        public void Filter(Func<System.Windows.Forms.TreeNode, bool> filter)
        {
            // The filter is stored and applied by UI_Filter through the dispatcher. Passing null
            // clears the filter and restores each root's remembered expansion.
            TaskDispatcher.ExecuteAction<Func<System.Windows.Forms.TreeNode, bool>>(UI_Filter, filter);
        }

        public void Filter()
        {
            // Applies the stored filter again, for example after new roots were added, since
            // AddNode puts roots in the tree without filtering them.
            TaskDispatcher.ExecuteAction<Func<System.Windows.Forms.TreeNode, bool>>(UI_Filter, this.FilterFunc);
        }

        public int ImageIndexOfKey(string key)
        {
            // Gives -1 when the tree has no image list or the key is not in it.
            var result = -1;
            if (treeView.ImageList != null)
                result = treeView.ImageList.Images.IndexOfKey(key);
            return result;
        }

        public void BeginUpdate()
        {
            // The IsDisposed check lets a call that runs after the control is gone pass without
            // touching the disposed tree.
            TaskDispatcher.ExecuteAction(() =>
            {
                if (!IsDisposed)
                    this.treeView.BeginUpdate();
            });
        }

        public void EndUpdate()
        {
            TaskDispatcher.ExecuteAction(() =>
            {
                if (!IsDisposed)
                    this.treeView.EndUpdate();
            });
        }

        public void ClearNodes()
        {
            TaskDispatcher.ExecuteAction(() =>
            {
                if (!IsDisposed)
                {
                    // Empties both the visible roots and the wrapper list, so a later Filter has
                    // nothing to rebuild.
                    this.treeView.Nodes.Clear();
                    this.Nodes.Clear();
                    this.UpdateEmptyState();
                    this.ScheduleNavigationScrollSync();
                }
            });
        }

        /// <summary>
        /// Creates a native node and its typed wrapper, records the wrapper in Nodes and appends
        /// the node as a new root. The new root is not run through the current filter until Filter
        /// is called again.
        /// </summary>
        public ITreeNode<T> AddNode<T>(T data, string text) where T : class
        {
            TreeNode.BasicTreeNode<T> result = null;
            TaskDispatcher.ExecuteAction(() =>
            {
                var nd = new System.Windows.Forms.TreeNode(text);
                result = new TreeNode.BasicTreeNode<T>(this.treeView, nd, data);
                Nodes.Add((TreeNode.IBasicTreeNode<object>)result);
                this.treeView.Nodes.Add(nd);
                this.UpdateEmptyState();
                this.ScheduleNavigationScrollSync();
            });
            return result;
        }

        /// <summary>
        /// Same as the text-only overload, plus image indexes into the tree's ImageList for the
        /// normal and selected states.
        /// </summary>
        public ITreeNode<T> AddNode<T>(T data, string text, int image, int selectedImage) where T : class
        {
            TreeNode.BasicTreeNode<T> result = null;
            TaskDispatcher.ExecuteAction(() =>
            {
                var nd = new System.Windows.Forms.TreeNode(text, image, selectedImage);
                result = new TreeNode.BasicTreeNode<T>(this.treeView, nd, data);
                Nodes.Add((TreeNode.IBasicTreeNode<object>)result);
                this.treeView.Nodes.Add(nd);
                this.UpdateEmptyState();
                this.ScheduleNavigationScrollSync();
            });
            return result;
        }

        private void TreeView_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.primaryNavigationStyle)
                return;

            // GetNodeAt gives null over empty space below the last row, which clears the hover.
            var node = this.treeView.GetNodeAt(e.Location);
            if (!ReferenceEquals(node, this.hotNode))
            {
                var previousNode = this.hotNode;
                this.hotNode = node;
                // Both the old row and the new row are repainted so the hover pill moves;
                // InvalidateNode ignores null.
                this.InvalidateNode(previousNode);
                this.InvalidateNode(this.hotNode);
            }
        }

        private void TreeView_MouseLeave(object sender, EventArgs e)
        {
            if (!this.primaryNavigationStyle || this.hotNode == null)
                return;

            var previousNode = this.hotNode;
            this.hotNode = null;
            this.InvalidateNode(previousNode);
        }

        private void TreeView_MouseDown(object sender, MouseEventArgs e)
        {
            if (!this.primaryNavigationStyle || e.Button != MouseButtons.Left)
                return;

            var node = this.treeView.GetNodeAt(e.Location);
            // Only a left click inside the 16x16 chevron box of a node with children toggles that
            // node; other clicks keep the tree's default behaviour. The node is selected first so
            // the selection pill moves to the toggled row.
            if (node != null && node.Nodes.Count > 0 && this.GetExpanderBounds(node).Contains(e.Location))
            {
                this.treeView.SelectedNode = node;
                if (node.IsExpanded)
                    node.Collapse();
                else
                    node.Expand();
            }
        }

        private void TreeView_Resize(object sender, EventArgs e)
        {
            if (this.primaryNavigationStyle)
            {
                // The label and the bar are placed from the tree's bounds, so they are
                // repositioned on each resize.
                this.PositionEmptyStateLabel();
                this.PositionNavigationScrollBar();
                this.ScheduleNavigationScrollSync();
                // The whole tree is repainted because rows span the client width and the count
                // text is right-aligned to it.
                this.treeView.Invalidate();
            }
        }

        private void TreeView_HandleCreated(object sender, EventArgs e)
        {
            // Once the tree has a handle, the queued sync can read real sizes and hide the native
            // bar.
            this.ScheduleNavigationScrollSync();
        }

        private void TreeView_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!this.primaryNavigationStyle)
                return;

            this.ScrollNavigationTreeByWheelDelta(e.Delta);
        }

        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.ScheduleNavigationScrollSync();
        }

        private void TreeView_KeyUp(object sender, KeyEventArgs e)
        {
            this.ScheduleNavigationScrollSync();
        }

        private void NavigationVScrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (this.syncingNavigationScrollBar || this.navigationVisibleNodes.Count == 0)
                return;

            // The bar's value is used as a row index into navigationVisibleNodes and clamped to
            // the list. For example, a value of 12 with 10 rows in the list becomes index 9.
            var topIndex = Math.Max(0, Math.Min(this.navigationVScrollBar.Value, this.navigationVisibleNodes.Count - 1));
            var topNode = this.navigationVisibleNodes[topIndex];
            if (!ReferenceEquals(this.treeView.TopNode, topNode))
            {
                this.treeView.TopNode = topNode;
                // Setting TopNode can bring the native bar back, so it is hidden again after each
                // scroll.
                this.HideNativeNavigationScrollBar();
                this.treeView.Invalidate();
            }
        }

        private void ScrollNavigationTreeByWheelDelta(int delta)
        {
            if (delta == 0)
                return;

            // Rebuilt here because expansion may have changed since the last sync.
            this.navigationVisibleNodes = this.GetVisibleNavigationNodes();
            if (this.navigationVisibleNodes.Count == 0)
                return;

            var rowHeight = Math.Max(1, this.treeView.ItemHeight);
            var visibleRows = Math.Max(1, this.treeView.ClientSize.Height / rowHeight);
            var maxTopIndex = Math.Max(0, this.navigationVisibleNodes.Count - visibleRows);
            // Zero means every row fits on screen, so there is nothing to scroll.
            if (maxTopIndex == 0)
            {
                this.HideNativeNavigationScrollBar();
                return;
            }

            var currentTopIndex = this.treeView.TopNode == null
                ? 0
                : this.navigationVisibleNodes.IndexOf(this.treeView.TopNode);
            if (currentTopIndex < 0)
                currentTopIndex = 0;

            // One notch equals MouseWheelScrollDelta (120): a delta of 240 gives 2 steps, and a
            // delta smaller than one notch still counts as 1 step.
            var wheelSteps = Math.Max(1, Math.Abs(delta) / SystemInformation.MouseWheelScrollDelta);
            var scrollLines = SystemInformation.MouseWheelScrollLines;
            // A negative system setting is treated as page scrolling and moves by a screenful of
            // rows; a zero setting turns wheel scrolling off.
            if (scrollLines < 0)
                scrollLines = visibleRows;
            if (scrollLines == 0)
                return;

            // A positive delta (wheel up) moves the top row toward index 0. Example: top index 20,
            // 3 lines per notch and one notch up give 17; the result is clamped to 0..maxTopIndex.
            var direction = delta > 0 ? -1 : 1;
            var targetTopIndex = currentTopIndex + (direction * Math.Max(1, scrollLines) * wheelSteps);
            targetTopIndex = Math.Max(0, Math.Min(maxTopIndex, targetTopIndex));

            var targetNode = this.navigationVisibleNodes[targetTopIndex];
            if (!ReferenceEquals(this.treeView.TopNode, targetNode))
                this.treeView.TopNode = targetNode;

            this.HideNativeNavigationScrollBar();
            this.SyncNavigationScrollBar();
            this.treeView.Invalidate();
        }

        private void TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Outside navigation style, or without a node, the tree draws the row itself.
            if (!this.primaryNavigationStyle || e.Node == null)
            {
                e.DrawDefault = true;
                return;
            }

            var graphics = e.Graphics;
            // The row rectangle starts at x 0 and spans the whole client width, not just the
            // node's text bounds, so the background and pill cover the full row.
            var rowRect = new System.Drawing.Rectangle(
                0,
                e.Bounds.Top,
                this.treeView.ClientSize.Width,
                this.treeView.ItemHeight
            );
            var selected = e.Node.IsSelected;
            var hot = ReferenceEquals(e.Node, this.hotNode);
            // Level 0 rows are drawn as categories, with a bold font, the category colour and a
            // child count.
            var category = e.Node.Level == 0;

            using (var backgroundBrush = new SolidBrush(Theme.NavigationBack))
            {
                graphics.FillRectangle(backgroundBrush, rowRect);
            }

            // The pill is inset by 3 pixels on every side. Selection takes priority over hover for
            // the fill colour, and only selection adds a border.
            var pillRect = System.Drawing.Rectangle.Inflate(rowRect, -3, -3);
            if (selected || hot)
            {
                var fillColor = selected ? Theme.NavigationRowSelected : Theme.NavigationRowHover;
                using (var path = RoundedRectangle(pillRect, 5))
                using (var pillBrush = new SolidBrush(fillColor))
                {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphics.FillPath(pillBrush, path);
                    if (selected)
                    {
                        using (var borderPen = new Pen(Theme.NavigationRowSelectedBorder))
                        {
                            graphics.DrawPath(borderPen, path);
                        }
                    }
                    // Smoothing is reset because the same Graphics object then draws the chevron,
                    // the icon and the text.
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                }
            }

            this.DrawChevron(graphics, e.Node);
            this.DrawNodeIcon(graphics, e.Node, rowRect);
            this.DrawNodeText(graphics, e.Node, rowRect, category, selected);
        }

        /// <summary>
        /// Draws an open chevron that points down for an expanded node and right for a collapsed
        /// one. It uses the box from GetExpanderBounds, which is the same box TreeView_MouseDown
        /// hit-tests.
        /// </summary>
        private void DrawChevron(System.Drawing.Graphics graphics, System.Windows.Forms.TreeNode node)
        {
            if (node.Nodes.Count == 0)
                return;

            var bounds = this.GetExpanderBounds(node);
            var points = node.IsExpanded
                ? new[]
                {
                    new System.Drawing.Point(bounds.Left + 3, bounds.Top + 5),
                    new System.Drawing.Point(bounds.Left + bounds.Width / 2, bounds.Top + 10),
                    new System.Drawing.Point(bounds.Right - 3, bounds.Top + 5)
                }
                : new[]
                {
                    new System.Drawing.Point(bounds.Left + 5, bounds.Top + 3),
                    new System.Drawing.Point(bounds.Left + 10, bounds.Top + bounds.Height / 2),
                    new System.Drawing.Point(bounds.Left + 5, bounds.Bottom - 3)
                };

            using (var pen = new Pen(Theme.NavigationChevron, 1.7f))
            {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.DrawLines(pen, points);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            }
        }

        /// <summary>
        /// Scales the image into the fixed icon box, so images of any size are drawn at
        /// NavigationIconSize.
        /// </summary>
        private void DrawNodeIcon(System.Drawing.Graphics graphics, System.Windows.Forms.TreeNode node, System.Drawing.Rectangle rowRect)
        {
            var image = this.ResolveNodeImage(node);
            if (image == null)
                return;

            var iconBounds = this.GetIconBounds(node, rowRect);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(image, iconBounds);
        }

        /// <summary>
        /// For a category with children, the child count is drawn right-aligned first, and the
        /// label area then ends 8 pixels before the count. Example: a row whose right edge is 200
        /// gives a limit of 192; a 14-pixel count fills 178..192, and the label must end by 170,
        /// with an ellipsis if it is longer.
        /// </summary>
        private void DrawNodeText(
            System.Drawing.Graphics graphics,
            System.Windows.Forms.TreeNode node,
            System.Drawing.Rectangle rowRect,
            bool category,
            bool selected)
        {
            // The text start comes from the icon box even when no image is drawn, so text stays
            // aligned across rows at the same level.
            var iconBounds = this.GetIconBounds(node, rowRect);
            var textLeft = iconBounds.Right + 7;
            var rightLimit = rowRect.Right - 8;
            // The count covers direct children only, not all descendants.
            var count = category && node.Nodes.Count > 0 ? node.Nodes.Count.ToString() : string.Empty;
            var font = category ? this.navigationCategoryFont : this.navigationItemFont;
            var color = selected
                ? Theme.TextPrimary
                : category ? Theme.NavigationCategoryText : Theme.NavigationItemText;

            if (!string.IsNullOrEmpty(count))
            {
                var countSize = System.Windows.Forms.TextRenderer.MeasureText(count, this.navigationCountFont);
                var countRect = new System.Drawing.Rectangle(
                    rightLimit - countSize.Width,
                    rowRect.Top,
                    countSize.Width,
                    rowRect.Height
                );
                System.Windows.Forms.TextRenderer.DrawText(
                    graphics,
                    count,
                    this.navigationCountFont,
                    countRect,
                    selected ? Theme.TextSecondary : Theme.NavigationCountText,
                    TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding
                );
                rightLimit = countRect.Left - 8;
            }

            // The width is kept at least 1 so a very narrow row still yields a valid rectangle.
            var textRect = new System.Drawing.Rectangle(
                textLeft,
                rowRect.Top,
                Math.Max(1, rightLimit - textLeft),
                rowRect.Height
            );
            System.Windows.Forms.TextRenderer.DrawText(
                graphics,
                node.Text,
                font,
                textRect,
                color,
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding
            );
        }

        /// <summary>
        /// The expander box is 16x16, placed 7 pixels plus one indent per level from the left and
        /// centred vertically in the row. Example: level 1, an indent of 16 and an item height of
        /// 28 give x 23 and a top offset of 6.
        /// </summary>
        private System.Drawing.Rectangle GetExpanderBounds(System.Windows.Forms.TreeNode node)
        {
            return new System.Drawing.Rectangle(
                7 + (node.Level * Theme.NavigationIndent),
                node.Bounds.Top + (this.treeView.ItemHeight - 16) / 2,
                16,
                16
            );
        }

        /// <summary>
        /// The icon starts 26 pixels plus one indent per level from the left, which clears the
        /// expander box that ends at 23 at the same level.
        /// </summary>
        private System.Drawing.Rectangle GetIconBounds(System.Windows.Forms.TreeNode node, System.Drawing.Rectangle rowRect)
        {
            var iconSize = Theme.NavigationIconSize;
            return new System.Drawing.Rectangle(
                26 + (node.Level * Theme.NavigationIndent),
                rowRect.Top + (rowRect.Height - iconSize) / 2,
                iconSize,
                iconSize
            );
        }

        private System.Drawing.Image ResolveNodeImage(System.Windows.Forms.TreeNode node)
        {
            var imageList = this.treeView.ImageList;
            if (imageList == null)
                return null;

            // The node's own ImageIndex is used first. A negative value falls back to the tree's
            // default index, and an index outside the list means no icon is drawn.
            var imageIndex = node.ImageIndex >= 0 ? node.ImageIndex : this.treeView.ImageIndex;
            if (imageIndex < 0 || imageIndex >= imageList.Images.Count)
                return null;

            return imageList.Images[imageIndex];
        }

        private void InvalidateNode(System.Windows.Forms.TreeNode node)
        {
            // Invalidates the full-width row band, which matches the rectangle that
            // TreeView_DrawNode paints.
            if (node != null)
                this.treeView.Invalidate(new System.Drawing.Rectangle(
                    0,
                    node.Bounds.Top,
                    this.treeView.ClientSize.Width,
                    this.treeView.ItemHeight
                ));
        }

        private void UpdateEmptyState()
        {
            if (!this.primaryNavigationStyle || this.emptyStateLabel == null)
                return;

            // Only roots currently in the tree are counted, so a filter that hides every root also
            // shows the label.
            var showEmptyState = this.treeView.Nodes.Count == 0;
            this.emptyStateLabel.Text = this.FilterFunc == null ? "No DEF loaded" : "No matching items";
            this.emptyStateLabel.Visible = showEmptyState;
            if (showEmptyState)
                this.emptyStateLabel.BringToFront();
        }

        private void PositionEmptyStateLabel()
        {
            if (this.emptyStateLabel == null)
                return;

            // The label covers exactly the tree's area, leaving the search box above it visible.
            this.emptyStateLabel.Bounds = this.treeView.Bounds;
        }

        private void PositionNavigationScrollBar()
        {
            if (this.navigationVScrollBar == null)
                return;

            var scrollbarWidth = Theme.NavigationScrollbarWidth;
            // Centres the bar in the right padding strip. Example: client width 300, right padding
            // 18 and bar width 8 give x = 300 - 18 + 5 = 287.
            var x = this.ClientSize.Width - this.Padding.Right + (this.Padding.Right - scrollbarWidth) / 2;
            this.navigationVScrollBar.Bounds = new System.Drawing.Rectangle(
                x,
                this.treeView.Top,
                scrollbarWidth,
                this.treeView.Height
            );
        }

        /// <summary>
        /// Batches sync requests: the first call queues one SyncNavigationScrollBar with
        /// BeginInvoke, and later calls return until that sync has run.
        /// </summary>
        private void ScheduleNavigationScrollSync()
        {
            if (!this.primaryNavigationStyle || this.navigationVScrollBar == null || this.IsDisposed)
                return;

            // BeginInvoke throws when the control has no handle, so the sync runs immediately
            // instead.
            if (!this.IsHandleCreated)
            {
                this.SyncNavigationScrollBar();
                return;
            }

            if (this.navigationScrollSyncPending)
                return;

            this.navigationScrollSyncPending = true;
            try
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    // The flag is cleared before syncing, so events raised during the sync can
                    // queue another one.
                    this.navigationScrollSyncPending = false;
                    if (!this.IsDisposed)
                        this.SyncNavigationScrollBar();
                }));
            }
            catch (InvalidOperationException)
            {
                // If BeginInvoke throws, the flag is reset so that later requests are not blocked
                // for good.
                this.navigationScrollSyncPending = false;
            }
        }

        /// <summary>
        /// Rebuilds the bar from the flattened visible rows: the range is 0..maxTopIndex with a
        /// page of visibleRows, the bar is shown only when rows overflow, and its value is
        /// TopNode's index. Example: 25 visible rows, an item height of 24 and a client height of
        /// 240 give 10 rows per page and a maxTopIndex of 15.
        /// </summary>
        private void SyncNavigationScrollBar()
        {
            if (!this.primaryNavigationStyle || this.navigationVScrollBar == null || this.treeView.IsDisposed)
                return;

            this.PositionNavigationScrollBar();
            this.HideNativeNavigationScrollBar();

            this.navigationVisibleNodes = this.GetVisibleNavigationNodes();
            var rowHeight = Math.Max(1, this.treeView.ItemHeight);
            var visibleRows = Math.Max(1, this.treeView.ClientSize.Height / rowHeight);
            var maxTopIndex = Math.Max(0, this.navigationVisibleNodes.Count - visibleRows);

            this.syncingNavigationScrollBar = true;
            try
            {
                this.navigationVScrollBar.SetRange(0, maxTopIndex, visibleRows);
                this.navigationVScrollBar.Visible = maxTopIndex > 0;
                if (maxTopIndex > 0)
                {
                    var topIndex = 0;
                    if (this.treeView.TopNode != null)
                        topIndex = this.navigationVisibleNodes.IndexOf(this.treeView.TopNode);
                    // IndexOf gives -1 when TopNode is not in the list, and the clamp turns that
                    // into 0.
                    this.navigationVScrollBar.SetValueSilently(Math.Max(0, Math.Min(maxTopIndex, topIndex)));
                    this.navigationVScrollBar.BringToFront();
                }
            }
            finally
            {
                this.syncingNavigationScrollBar = false;
            }
        }

        private void HideNativeNavigationScrollBar()
        {
            // The native call is skipped before the tree has a handle and when running under Mono,
            // which is detected by the presence of the Mono.Runtime type.
            if (this.treeView.IsHandleCreated && Type.GetType("Mono.Runtime") == null) // no user32 under Mono
                ShowScrollBar(this.treeView.Handle, SB_VERT, false);
        }

        /// <summary>
        /// Lists rows in on-screen order: each node is followed by its children only when it is
        /// expanded, so a collapsed subtree adds just its parent row.
        /// </summary>
        private List<System.Windows.Forms.TreeNode> GetVisibleNavigationNodes()
        {
            var visibleNodes = new List<System.Windows.Forms.TreeNode>();
            this.AddVisibleNavigationNodes(this.treeView.Nodes, visibleNodes);
            return visibleNodes;
        }

        private void AddVisibleNavigationNodes(
            System.Windows.Forms.TreeNodeCollection nodes,
            List<System.Windows.Forms.TreeNode> visibleNodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                visibleNodes.Add(node);
                if (node.IsExpanded)
                    this.AddVisibleNavigationNodes(node.Nodes, visibleNodes);
            }
        }

        /// <summary>
        /// Builds a closed path with a quarter arc in each corner, going clockwise from the
        /// top-left; a radius of 5 gives 10-pixel arc boxes. The caller disposes the path.
        /// </summary>
        private static System.Drawing.Drawing2D.GraphicsPath RoundedRectangle(System.Drawing.Rectangle rectangle, int radius)
        {
            var diameter = radius * 2;
            var path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddArc(rectangle.Left, rectangle.Top, diameter, diameter, 180, 90);
            path.AddArc(rectangle.Right - diameter, rectangle.Top, diameter, diameter, 270, 90);
            path.AddArc(rectangle.Right - diameter, rectangle.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(rectangle.Left, rectangle.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Besides the designer components, disposes the three navigation fonts created by
        /// EnablePrimaryNavigationStyle; the null checks cover the case where that method was never
        /// called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                navigationItemFont?.Dispose();
                navigationCategoryFont?.Dispose();
                navigationCountFont?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: searchTextBox is added after the Fill-docked tree, and docking runs in
        /// reverse z-order, so the box takes the top strip and the tree fills the rest. TextChanged
        /// is subscribed after Text is first set, so setting the initial placeholder text does not
        /// run searchTextBox_TextChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeView = new FENLAVIK.UI.Forms.Common.CustomTreeView();
            this.searchTextBox = new FENLAVIK.UI.Component.Generic.TextBox.PlaceholderTextBox();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(0, 20);
            this.treeView.Margin = new System.Windows.Forms.Padding(0);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(273, 313);
            this.treeView.TabIndex = 1;
            // 
            // searchTextBox
            // 
            this.searchTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.searchTextBox.ForeColor = System.Drawing.Color.Gray;
            this.searchTextBox.Location = new System.Drawing.Point(0, 0);
            this.searchTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.PlaceholderText = "Type here to search ...";
            this.searchTextBox.PlaceholderTextColor = System.Drawing.Color.Gray;
            this.searchTextBox.Size = new System.Drawing.Size(273, 20);
            this.searchTextBox.TabIndex = 0;
            this.searchTextBox.Text = "Type here to search ...";
            this.searchTextBox.TextChanged += new System.EventHandler(this.searchTextBox_TextChanged);
            // 
            // TreeViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.searchTextBox);
            this.Name = "TreeViewControl";
            this.Size = new System.Drawing.Size(273, 333);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
