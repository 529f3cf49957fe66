/*
 * Shows a strip of live-value tiles docked at the bottom of its form, one tile per channel of a
 * bound LiveDashPanelModel, under a header that shows the channel count and live state and can
 * collapse the strip. Bind subscribes to the model's events. A channel-list change rebuilds every
 * tile, while value and live-state changes only set a flag that a 100 ms timer turns into at most
 * one repaint per tick. Card edits come from context menus, a data-link picker drop-down, a modal
 * editor and drag reordering. Each edit finds the tile's position in the model's channel list and
 * hands the change to the model, and edits are offered only while the model reports that the
 * current DEF can be edited.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component.Widgets.MultiDro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.UI.Model.Main.LiveDash;

namespace FENLAVIK.UI.Component.Main.LiveDash
{
    public class LiveDashPanel : UserControl
    {
        /// <summary>
        /// The expanded height covers the header and the tile row. The collapsed height equals the
        /// header panel's height, so a collapsed panel shows only the header.
        /// </summary>
        public const int ExpandedHeight = 118;
        public const int CollapsedHeight = 24;

        private Panel headerPanel;
        private Label titleLabel;
        private Label statusLabel;
        private Button collapseButton;
        private FlowLayoutPanel tilePanel;
        private ContextMenuStrip headerContextMenu;
        private ToolStripMenuItem addCardMenuItem;
        private ToolStripMenuItem editDashMenuItem;
        private ToolStripMenuItem resetDashMenuItem;
        private ToolStripDropDown dataLinkPickerDropDown;
        private Timer refreshTimer;
        private LiveDashPanelModel model;
        /// <summary>
        /// Set by model events and by RebuildTiles. It is cleared on the next timer tick, so any
        /// number of value changes within one 100 ms interval cost a single repaint of the tiles.
        /// </summary>
        private bool pendingRefresh;
        private bool collapsed;
        /// <summary>
        /// Set on a left press over an editable tile. It becomes dragTile only once the pointer
        /// moves past the drag threshold, so a plain click never lifts or reorders a tile.
        /// </summary>
        private LiveDashTile dragCandidateTile;
        private LiveDashTile dragTile;
        private Point dragStartScreenPoint;
        /// <summary>
        /// The tile's index in the model's channel list at mouse-down, or -1 when no drag is
        /// pending. EndTileDrag compares it with the tile's final position to decide whether the
        /// model must be told.
        /// </summary>
        private int dragOriginalIndex = -1;

        public bool Collapsed
        {
            get
            {
                return this.collapsed;
            }
            set
            {
                // The guard also compares Height, so setting the same value still restores a
                // height that was changed elsewhere. For example, with collapsed false and Height
                // 118, setting false returns at once, but with Height 200 it reapplies 118.
                int height = value ? LiveDashPanel.CollapsedHeight : LiveDashPanel.ExpandedHeight;
                if (this.collapsed == value && this.Height == height)
                {
                    return;
                }

                this.collapsed = value;
                this.ApplyCollapsedState();
            }
        }

        public LiveDashPanel()
        {
            PixelLayoutScaling.Apply(this, "LiveDashPanel", true);
            this.DoubleBuffered = true;
            this.Dock = DockStyle.Bottom;
            // The panel starts expanded, which agrees with the collapsed field's default of false.
            // A caller that wants the saved state must set Collapsed after construction.
            this.Height = LiveDashPanel.ExpandedHeight;
            this.MinimumSize = new Size(0, LiveDashPanel.CollapsedHeight);
            this.BackColor = Theme.LiveDashBack;
            this.ForeColor = Theme.TextPrimary;

            this.BuildControls();

            // The timer runs for the panel's whole life and does work only when pendingRefresh is
            // set. Because it ticks on the UI thread, value events raised on other threads never
            // touch controls directly.
            this.refreshTimer = new Timer();
            this.refreshTimer.Interval = 100;
            this.refreshTimer.Tick += this.RefreshTimer_Tick;
            this.refreshTimer.Start();
        }

        /// <summary>
        /// Detaches the previous model before attaching the new one, so the old model stops calling
        /// into this panel. Passing null is allowed: Dispose uses it, and the rebuild then only
        /// removes and disposes the existing tiles.
        /// </summary>
        public void Bind(LiveDashPanelModel panelModel)
        {
            if (this.model != null)
            {
                this.model.ChannelsChanged -= this.Model_ChannelsChanged;
                this.model.ChannelValueChanged -= this.Model_ChannelValueChanged;
                this.model.LiveStateChanged -= this.Model_LiveStateChanged;
            }

            this.model = panelModel;

            if (this.model != null)
            {
                this.model.ChannelsChanged += this.Model_ChannelsChanged;
                this.model.ChannelValueChanged += this.Model_ChannelValueChanged;
                this.model.LiveStateChanged += this.Model_LiveStateChanged;
            }

            this.RebuildTiles();
            this.UpdateStatus();
        }

        /// <summary>
        /// Fill-docked controls are added before the edge-docked ones. WinForms lays docked
        /// controls out from the last added to the first, so the header, title and button claim
        /// their edges before the fill control takes what is left.
        /// </summary>
        private void BuildControls()
        {
            this.headerPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = LiveDashPanel.CollapsedHeight,
                BackColor = Theme.LiveDashHeaderBack,
                Padding = new Padding(8, 0, 6, 0)
            };

            this.titleLabel = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Left,
                Width = 105,
                Text = "LIVE DASH",
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.LiveDashLabelText,
                Font = Theme.UiBoldFont(7.5f)
            };

            this.statusLabel = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextMuted,
                Font = Theme.UiFont(7.25f, FontStyle.Regular)
            };

            this.collapseButton = new Button
            {
                Dock = DockStyle.Right,
                Width = 28,
                Text = "v",
                TabStop = false
            };
            ThemeApplicator.ApplyButton(this.collapseButton, false);
            this.collapseButton.Click += this.CollapseButton_Click;

            this.headerPanel.Controls.Add(this.statusLabel);
            this.headerPanel.Controls.Add(this.titleLabel);
            this.headerPanel.Controls.Add(this.collapseButton);

            this.InitializeHeaderContextMenu();

            this.tilePanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                BackColor = Theme.LiveDashBack,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(6, 2, 6, 2)
            };
            // The tile area shares the header menu, so right-clicking empty space between tiles
            // also offers Add card, Edit and Reset.
            this.tilePanel.ContextMenuStrip = this.headerContextMenu;

            this.Controls.Add(this.tilePanel);
            this.Controls.Add(this.headerPanel);
        }

        private void InitializeHeaderContextMenu()
        {
            this.headerContextMenu = new ContextMenuStrip();
            this.addCardMenuItem = new ToolStripMenuItem("Add card...");
            this.editDashMenuItem = new ToolStripMenuItem("Edit dash...");
            this.resetDashMenuItem = new ToolStripMenuItem("Reset dash for this DEF");

            // Each handler is deferred with BeginInvoke so the action runs after the menu has
            // closed. Cursor.Position is read at that later moment, so the picker opens where the
            // cursor is then.
            this.addCardMenuItem.Click += (sender, e) => this.BeginInvoke(new Action(() => this.ShowAddCardPicker(Cursor.Position)));
            this.editDashMenuItem.Click += (sender, e) => this.BeginInvoke(new Action(this.ShowEditor));
            this.resetDashMenuItem.Click += (sender, e) => this.BeginInvoke(new Action(this.ResetCurrentDef));

            this.headerContextMenu.Items.Add(this.addCardMenuItem);
            this.headerContextMenu.Items.Add(this.editDashMenuItem);
            this.headerContextMenu.Items.Add(new ToolStripSeparator());
            this.headerContextMenu.Items.Add(this.resetDashMenuItem);
            this.headerContextMenu.Opening += this.HeaderContextMenu_Opening;

            this.ContextMenuStrip = this.headerContextMenu;
            this.headerPanel.ContextMenuStrip = this.headerContextMenu;
            this.titleLabel.ContextMenuStrip = this.headerContextMenu;
            this.statusLabel.ContextMenuStrip = this.headerContextMenu;
        }

        private void HeaderContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // A missing model counts as not editable. Because of the short-circuit,
            // AvailableDataLinks is read only when canEdit is true, which also means the model is
            // not null.
            bool canEdit = this.model?.CanEditCurrentDef == true;
            bool hasAvailableCards = canEdit && this.model.AvailableDataLinks.Any();
            this.addCardMenuItem.Enabled = hasAvailableCards;
            this.addCardMenuItem.Text = hasAvailableCards ? "Add card..." : "No data channels available";
            this.editDashMenuItem.Enabled = canEdit;
            this.resetDashMenuItem.Enabled = canEdit;
        }

        private void CollapseButton_Click(object sender, EventArgs e)
        {
            this.Collapsed = !this.Collapsed;
            // Only the button saves the collapsed state to the user settings. Setting the
            // Collapsed property in code changes the layout but saves nothing.
            Properties.Settings.Default.LiveDashPanelCollapsed = this.Collapsed;
            Properties.Settings.Default.Save();
        }

        private void ApplyCollapsedState()
        {
            this.Height = this.Collapsed ? LiveDashPanel.CollapsedHeight : LiveDashPanel.ExpandedHeight;
            // The minimum size is pinned to the current height, so the docking parent cannot
            // squeeze an expanded panel below 118 or a collapsed one below 24.
            this.MinimumSize = new Size(0, this.Height);
            this.tilePanel.Visible = !this.Collapsed;
            this.collapseButton.Text = this.Collapsed ? "^" : "v";
        }

        private void Model_ChannelsChanged(object sender, EventArgs e)
        {
            // The model may raise this on another thread. In that case the rebuild is posted to
            // the UI thread, because tiles are created and disposed there.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.RebuildTiles));
            }
            else
            {
                this.RebuildTiles();
            }
        }

        private void Model_ChannelValueChanged(object sender, EventArgs e)
        {
            // Only the flag is set here, so nothing needs marshalling. The timer reads and clears
            // it on the UI thread.
            this.pendingRefresh = true;
        }

        private void Model_LiveStateChanged(object sender, EventArgs e)
        {
            // The flag makes the next tick push the new connection state into every tile. The
            // status text is updated at once, on the UI thread.
            this.pendingRefresh = true;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.UpdateStatus));
            }
            else
            {
                this.UpdateStatus();
            }
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            if (!this.pendingRefresh)
            {
                return;
            }

            // The flag is cleared before the work, so a value event that arrives while the tiles
            // repaint is kept for the next tick instead of being lost.
            this.pendingRefresh = false;
            this.UpdateStatus();

            foreach (LiveDashTile tile in this.tilePanel.Controls.OfType<LiveDashTile>())
            {
                // Every tile gets the current connection state and is invalidated, even if only
                // one channel changed. A tile repaints only in response to this.
                tile.IsLiveConnected = this.model?.IsLiveConnected == true;
                tile.Invalidate();
            }
        }

        private void RebuildTiles()
        {
            this.tilePanel.SuspendLayout();
            try
            {
                // Clear removes the old tiles, which are then disposed here. Each one was built with
                // its own ContextMenuStrip, which is disposed with it.
                List<LiveDashTile> oldTiles = this.tilePanel.Controls.OfType<LiveDashTile>().ToList();
                this.tilePanel.Controls.Clear();
                foreach (LiveDashTile oldTile in oldTiles)
                {
                    // The menu is read before the tile is disposed, so it can still be disposed
                    // after its owner is gone.
                    ContextMenuStrip oldMenu = oldTile.ContextMenuStrip;
                    oldTile.Dispose();
                    oldMenu?.Dispose();
                }

                if (this.model != null)
                {
                    // Tiles are added in the order of model.Channels, so a tile's child position
                    // matches its channel's index. Drag reordering and IndexOf rely on this.
                    foreach (LiveDashChannel channel in this.model.Channels)
                    {
                        LiveDashTile tile = new LiveDashTile(channel)
                        {
                            IsLiveConnected = this.model.IsLiveConnected
                        };
                        tile.ContextMenuStrip = this.CreateTileContextMenu(tile);
                        this.WireTileDrag(tile);
                        this.tilePanel.Controls.Add(tile);
                    }
                }
            }
            finally
            {
                this.tilePanel.ResumeLayout();
            }

            this.UpdateStatus();
            // Sets the flag so the first tick after a rebuild pushes the live state into the new
            // tiles and repaints them.
            this.pendingRefresh = true;
        }

        /// <summary>
        /// Builds a separate menu for each tile, with handlers that capture that tile. The actions
        /// run later through BeginInvoke, and each finds the tile's index again. A tile left over
        /// from a rebuild gets -1 and does nothing.
        /// </summary>
        private ContextMenuStrip CreateTileContextMenu(LiveDashTile tile)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem changeItem = new ToolStripMenuItem("Change channel...");
            ToolStripMenuItem moveLeftItem = new ToolStripMenuItem("Move left");
            ToolStripMenuItem moveRightItem = new ToolStripMenuItem("Move right");
            // With CheckOnClick false, a click does not toggle the check mark. The mark comes only
            // from the channel's Prominent value, read each time the menu opens.
            ToolStripMenuItem largeItem = new ToolStripMenuItem("Large card") { CheckOnClick = false };
            ToolStripMenuItem removeItem = new ToolStripMenuItem("Remove card");
            ToolStripMenuItem editItem = new ToolStripMenuItem("Edit dash...");

            changeItem.Click += (sender, e) => this.BeginInvoke(new Action(() => this.ShowChangeCardPicker(tile, Cursor.Position)));
            moveLeftItem.Click += (sender, e) => this.BeginInvoke(new Action(() => this.MoveTile(tile, -1)));
            moveRightItem.Click += (sender, e) => this.BeginInvoke(new Action(() => this.MoveTile(tile, 1)));
            largeItem.Click += (sender, e) => this.BeginInvoke(new Action(() => this.ToggleLarge(tile)));
            removeItem.Click += (sender, e) => this.BeginInvoke(new Action(() => this.RemoveTile(tile)));
            editItem.Click += (sender, e) => this.BeginInvoke(new Action(this.ShowEditor));

            menu.Items.Add(changeItem);
            menu.Items.Add(moveLeftItem);
            menu.Items.Add(moveRightItem);
            menu.Items.Add(largeItem);
            menu.Items.Add(removeItem);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(editItem);
            menu.Opening += (sender, e) =>
            {
                int index = this.IndexOf(tile);
                bool canEdit = this.model?.CanEditCurrentDef == true;
                bool hasAvailableCards = canEdit && this.model.AvailableDataLinks.Any();
                changeItem.Enabled = hasAvailableCards && index >= 0;
                moveLeftItem.Enabled = canEdit && index > 0;
                // Move right needs a tile after this one. With three tiles, index 2 is disabled,
                // and index -1 (a channel the model no longer has) disables every item that
                // depends on the index.
                moveRightItem.Enabled = canEdit && index >= 0 && index < this.tilePanel.Controls.OfType<LiveDashTile>().Count() - 1;
                largeItem.Enabled = canEdit && index >= 0;
                largeItem.Checked = tile.Channel?.Prominent == true;
                removeItem.Enabled = canEdit && index >= 0;
                editItem.Enabled = canEdit;
            };

            return menu;
        }

        private void WireTileDrag(LiveDashTile tile)
        {
            tile.MouseDown += this.Tile_MouseDown;
            tile.MouseMove += this.Tile_MouseMove;
            tile.MouseUp += this.Tile_MouseUp;
        }

        private void Tile_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left press on an editable dash can start a drag. Other buttons leave the drag
            // state as it was.
            if (e.Button != MouseButtons.Left || this.model?.CanEditCurrentDef != true)
            {
                return;
            }

            LiveDashTile tile = sender as LiveDashTile;
            // The original index comes from the model's channel order, not from the child order.
            // EndTileDrag compares it with the final child position.
            int originalIndex = this.IndexOf(tile);
            if (tile == null || originalIndex < 0)
            {
                return;
            }

            this.dragCandidateTile = tile;
            this.dragStartScreenPoint = tile.PointToScreen(e.Location);
            this.dragOriginalIndex = originalIndex;
        }

        private void Tile_MouseMove(object sender, MouseEventArgs e)
        {
            // Control.MouseButtons reads the live button state. A drag therefore does not continue
            // if the button was released where this tile did not receive a MouseUp.
            if (this.dragCandidateTile == null || (Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
            {
                return;
            }

            Point screenPoint = this.dragCandidateTile.PointToScreen(e.Location);
            if (this.dragTile == null)
            {
                Size dragSize = SystemInformation.DragSize;
                // A drag starts once the pointer has moved half the system drag size on either
                // axis. With a 4 × 4 drag size, moving 2 pixels horizontally is enough.
                if (Math.Abs(screenPoint.X - this.dragStartScreenPoint.X) < dragSize.Width / 2 &&
                    Math.Abs(screenPoint.Y - this.dragStartScreenPoint.Y) < dragSize.Height / 2)
                {
                    return;
                }

                this.BeginTileDrag();
            }

            this.UpdateTileDrag(screenPoint);
        }

        private void Tile_MouseUp(object sender, MouseEventArgs e)
        {
            // Any mouse-up clears the drag state, but only a left-button release asks the model to
            // move the card. A candidate that never passed the threshold has no dragTile, so
            // nothing is moved.
            this.EndTileDrag(e.Button == MouseButtons.Left);
        }

        private void BeginTileDrag()
        {
            this.dragTile = this.dragCandidateTile;
            if (this.dragTile == null)
            {
                return;
            }

            // Capture keeps mouse moves and the mouse-up going to this tile while the pointer is
            // over other tiles or outside the strip.
            this.dragTile.Capture = true;
            this.dragTile.IsDragLifted = true;
            // The tilt alternates with the original position: a tile from an even index leans -4
            // degrees, one from an odd index leans +4 degrees.
            this.dragTile.DragTiltDegrees = this.dragOriginalIndex % 2 == 0 ? -4f : 4f;
            this.dragTile.Invalidate();
        }

        private void UpdateTileDrag(Point screenPoint)
        {
            if (this.dragTile == null)
            {
                return;
            }

            int targetIndex = this.FindDragTargetIndex(screenPoint);
            if (targetIndex < 0)
            {
                return;
            }

            // While dragging, only the child order changes. The FlowLayoutPanel lays the tiles out
            // again by child index, and the model is not updated until the drop.
            int currentIndex = this.tilePanel.Controls.GetChildIndex(this.dragTile);
            if (targetIndex != currentIndex)
            {
                this.tilePanel.Controls.SetChildIndex(this.dragTile, targetIndex);
                this.tilePanel.Invalidate();
            }
        }

        /// <summary>
        /// Returns the child index at which the dragged tile should sit, found from the first other
        /// tile whose horizontal midpoint lies right of the pointer. If no such tile exists, it
        /// returns the last index, and it returns -1 when there are no tiles.
        /// </summary>
        private int FindDragTargetIndex(Point screenPoint)
        {
            List<LiveDashTile> tiles = this.tilePanel.Controls.OfType<LiveDashTile>().ToList();
            if (tiles.Count == 0)
            {
                return -1;
            }

            Point clientPoint = this.tilePanel.PointToClient(screenPoint);
            int lastIndex = tiles.Count - 1;
            for (int i = 0; i < tiles.Count; i++)
            {
                LiveDashTile tile = tiles[i];
                if (tile == this.dragTile)
                {
                    continue;
                }

                // The pointer and the tile positions are both in tilePanel client coordinates, so
                // the midpoint comparison holds while the strip is scrolled.
                int midpoint = tile.Left + tile.Width / 2;
                if (clientPoint.X < midpoint)
                {
                    int dragIndex = tiles.IndexOf(this.dragTile);
                    // When the dragged tile sits before tile i, taking it out shifts tile i down
                    // by one, so the target is i-1. For tiles A B C D, dragging A left of C's
                    // midpoint gives 1, which yields B A C D. Dragging D left of B's midpoint
                    // gives 1, which yields A D B C.
                    lastIndex = dragIndex >= 0 && dragIndex < i ? i - 1 : i;
                    break;
                }
            }

            return Math.Max(0, Math.Min(lastIndex, tiles.Count - 1));
        }

        private void EndTileDrag(bool commit)
        {
            LiveDashTile tile = this.dragTile;
            int originalIndex = this.dragOriginalIndex;
            // The final position is read before the drag fields are cleared. It comes from the
            // reordered children and is matched against the model index recorded at mouse-down.
            int finalIndex = tile == null ? -1 : this.tilePanel.Controls.OfType<LiveDashTile>().ToList().IndexOf(tile);

            if (tile != null)
            {
                tile.Capture = false;
                tile.IsDragLifted = false;
                tile.Invalidate();
            }

            this.dragCandidateTile = null;
            this.dragTile = null;
            this.dragOriginalIndex = -1;

            // The model is asked to move the card only when the drop is committed and the tile
            // actually changed places. An abandoned or unmoved drag leaves the model untouched.
            if (commit && originalIndex >= 0 && finalIndex >= 0 && finalIndex != originalIndex)
            {
                this.model?.MoveCardTo(originalIndex, finalIndex);
            }
        }

        /// <summary>
        /// Finds the tile's channel in the model's current channel list. It returns -1 with no
        /// model, no tile, or a channel that is no longer in the list.
        /// </summary>
        private int IndexOf(LiveDashTile tile)
        {
            if (tile == null || this.model == null)
            {
                return -1;
            }

            return this.model.Channels.ToList().IndexOf(tile.Channel);
        }

        private void ShowAddCardPicker(Point screenPoint)
        {
            this.ShowDataLinkPicker(screenPoint, dataLink => this.model?.AddCard(dataLink));
        }

        private void ShowChangeCardPicker(LiveDashTile tile, Point screenPoint)
        {
            int index = this.IndexOf(tile);
            if (index < 0)
            {
                return;
            }

            // The index is captured when the picker opens and is used when an item is picked
            // later. If the channels change while the picker is open, the change goes to that
            // earlier position.
            this.ShowDataLinkPicker(screenPoint, dataLink => this.model?.ChangeCard(index, dataLink));
        }

        private void ShowDataLinkPicker(Point screenPoint, Action<DataLinkModel> selected)
        {
            if (this.model?.CanEditCurrentDef != true)
            {
                return;
            }

            // Null links are dropped, and the rest are sorted by the text of their category and
            // then by name. If nothing is left, no picker opens.
            List<DataLinkModel> dataLinks = this.model.AvailableDataLinks
                .Where(link => link != null)
                .OrderBy(link => link.Category.ToString())
                .ThenBy(link => link.Name)
                .ToList();
            if (dataLinks.Count == 0)
            {
                return;
            }

            // Any picker already open is closed first, so at most one drop-down is held in
            // dataLinkPickerDropDown.
            this.CloseDataLinkPicker();

            DataLinkPickerPopup picker = new DataLinkPickerPopup(dataLinks);
            ToolStripControlHost host = new ToolStripControlHost(picker)
            {
                AutoSize = false,
                Size = picker.Size,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };

            this.dataLinkPickerDropDown = new ToolStripDropDown
            {
                AutoClose = true,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            this.dataLinkPickerDropDown.Items.Add(host);

            picker.DataLinkSelected += (sender, dataLink) =>
            {
                selected(dataLink);
                this.CloseDataLinkPicker();
            };
            picker.RequestClose += (sender, e) => this.CloseDataLinkPicker();
            this.dataLinkPickerDropDown.Closed += (sender, e) =>
            {
                // Only the drop-down currently held clears the field. A Closed event from an older
                // drop-down that closes late cannot null out the newer picker.
                if (ReferenceEquals(this.dataLinkPickerDropDown, sender))
                {
                    this.dataLinkPickerDropDown = null;
                }
            };

            this.dataLinkPickerDropDown.Show(screenPoint);
            // The search box is focused after Show, once the drop-down is on screen.
            picker.FocusSearch();
        }

        private void CloseDataLinkPicker()
        {
            ToolStripDropDown dropDown = this.dataLinkPickerDropDown;
            if (dropDown == null)
            {
                return;
            }

            // The field is cleared before Close, so the Closed handler and any re-entrant call
            // through the picker's events find nothing left to close.
            this.dataLinkPickerDropDown = null;
            dropDown.Close();
            // Mono keeps a closed drop-down as its keyboard capture and reads its handle on the
            // next click, so there it is left undisposed, as one that closes by itself.
            if (Type.GetType("Mono.Runtime") == null) dropDown.Dispose();
        }

        private void MoveTile(LiveDashTile tile, int delta)
        {
            int index = this.IndexOf(tile);
            if (index >= 0)
            {
                // delta is -1 or +1 from the move menu items. A tile whose channel has left the
                // model gives index -1 and is skipped.
                this.model?.MoveCard(index, delta);
            }
        }

        private void ToggleLarge(LiveDashTile tile)
        {
            int index = this.IndexOf(tile);
            if (index >= 0)
            {
                // Passes the opposite of the channel's current Prominent flag. A tile with no
                // channel is treated as not prominent, so the request is to make it large.
                this.model?.SetProminent(index, tile.Channel?.Prominent != true);
            }
        }

        private void RemoveTile(LiveDashTile tile)
        {
            int index = this.IndexOf(tile);
            if (index >= 0)
            {
                this.model?.RemoveCard(index);
            }
        }

        private void ShowEditor()
        {
            if (this.model?.CanEditCurrentDef != true)
            {
                return;
            }

            using (LiveDashEditorForm editorForm = new LiveDashEditorForm(this.model))
            {
                // The editor is modal and owned by the panel's form. The using block disposes it
                // once the dialog closes.
                editorForm.ShowDialog(this.FindForm());
            }
        }

        private void ResetCurrentDef()
        {
            if (this.model?.CanEditCurrentDef != true)
            {
                return;
            }

            DialogResult result = MessageBox.Show(
                this.FindForm(),
                "Reset the live dash cards for this DEF?",
                "Reset Live Dash",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                // The reset happens only after the user answers Yes. Closing the box with No
                // changes nothing.
                this.model.ResetCurrentDefToDefault();
            }
        }

        private void UpdateStatus()
        {
            // With no model or no channels the count is 0, and the text reads "waiting for DEF"
            // whatever the live state. Five channels with a live connection read "5 channels
            // live".
            int count = this.model?.Channels?.Count ?? 0;
            if (count == 0)
            {
                this.statusLabel.Text = "waiting for DEF";
            }
            else if (this.model?.IsLiveConnected == true)
            {
                this.statusLabel.Text = $"{count} channels live";
            }
            else
            {
                this.statusLabel.Text = $"{count} channels offline";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The picker is closed before unbinding. Bind(null) then detaches the model's
                // events and, through RebuildTiles, disposes every tile and its menu.
                this.CloseDataLinkPicker();
                this.Bind(null);

                if (this.refreshTimer != null)
                {
                    this.refreshTimer.Stop();
                    this.refreshTimer.Tick -= this.RefreshTimer_Tick;
                    this.refreshTimer.Dispose();
                    this.refreshTimer = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
