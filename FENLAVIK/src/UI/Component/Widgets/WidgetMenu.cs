/*
 * Builds the header strip that sits on a widget: a right-to-left row of close, save, menu, unlock
 * and help controls whose clicks are raised as the UnlockClick, SaveClick, MenuClick, CloseClick
 * and HelpClick events, the menu click also dropping down a context menu that callers fill through
 * the Add/Remove/Clear methods. The constructor restyles the designer-built controls with theme
 * colours and hover handlers. Public show/hide/enable methods wrap their work in InvokeIfRequired.
 * A telemetry overlay mode reduces the strip to a small close button that callers show and hide
 * with SetTelemetryOverlayVisible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Help.UserManual;
using FENLAVIK.UI.Views.Widgets;

namespace FENLAVIK.UI.Component.Widgets
{
    /// <summary>
    /// Header strip of a widget with close, save, menu, unlock and help commands.
    /// </summary>
    public class WidgetMenu : UserControl, IWidgetMenu
    {
        /// <summary>
        /// Set only by SetTelemetryOverlayMode; read by UrgentStyleButton to pick the close button
        /// colour and by SetTelemetryOverlayVisible, which does nothing while it is false.
        /// </summary>
        private bool telemetryOverlayMode;
        /// <summary>
        /// Holds the ToolTip created in InitializeComponent so that Dispose releases it.
        /// </summary>
        private IContainer components;
        protected FlowLayoutPanel flowLayoutPanelButtons;
        private Button MenuButton;
        private Button SaveButton;
        private Button CloseButton;
        private PictureBox HelpIcon;
        private Button UnlockButton;
        private ToolTip toolTip;

        /// <summary>
        /// Each event is raised from the matching control's Click handler through InvokeSafe, with
        /// that control as sender.
        /// </summary>
        public event EventHandler UnlockClick;
        public event EventHandler SaveClick;
        public event EventHandler MenuClick;
        public event EventHandler CloseClick;
        public event EventHandler HelpClick;

        public WidgetMenu()
        {
            InitializeComponent();
            // The strip owns its own ContextMenu; MenuButton_Click shows it, and the menu item
            // methods below fill and empty it.
            this.ContextMenu = new ContextMenu();
            this.BackColor = Color.Transparent;
            flowLayoutPanelButtons.BackColor = Color.Transparent;

            // These texts replace the ones set in InitializeComponent, which runs first.
            CloseButton.Text = "x";
            SaveButton.Text = "SAVE";
            MenuButton.Text = "...";
            UnlockButton.Text = "LOCK";

            // The second argument differs between the pairs: false for save and menu, true for
            // unlock and close.
            ThemeApplicator.ApplyButton(SaveButton, false);
            ThemeApplicator.ApplyButton(MenuButton, false);
            ThemeApplicator.ApplyButton(UnlockButton, true);
            ThemeApplicator.ApplyButton(CloseButton, true);

            // All four buttons get a 20-pixel height and a 1-pixel left margin, replacing the
            // 22-pixel height and zero margin set in InitializeComponent.
            foreach (Button button in new Button[] { CloseButton, SaveButton, MenuButton, UnlockButton })
            {
                button.Height = 20;
                button.Margin = new Padding(1, 0, 0, 0);
            }

            CloseButton.Width = 22;
            MenuButton.Width = 24;
            UnlockButton.Visible = false;
            // Gives the hidden unlock button its resting colour now; UrgentStyleButton sets
            // StatusCritical for any button other than close.
            UrgentStyleButton(UnlockButton, null);

            // Each hover pair returns a button to its resting style on leave: unlock goes back to
            // urgent, menu to normal, and close from urgent to transparent. Save has no hover
            // handlers; its colour comes from the Enable/Disable methods.
            UnlockButton.MouseLeave += UrgentStyleButton;
            UnlockButton.MouseEnter += HighlightStyleButton;
            MenuButton.MouseLeave += NormalStyleButton;
            MenuButton.MouseEnter += HighlightStyleButton;
            CloseButton.MouseEnter += UrgentStyleButton;
            CloseButton.MouseLeave += TransparentStyleButton;

            UnlockButton.Click += UnlockButton_Click;
            SaveButton.Click += SaveButton_Click;
            MenuButton.Click += MenuButton_Click;
            CloseButton.Click += CloseButton_Click;
            HelpIcon.Click += HelpIcon_Click;

            // The help icon is clickable but stays hidden until ShowHelpIcon or
            // SetHelpIconButtonVisible is called.
            HelpIcon.Enabled = true;
            HelpIcon.Visible = false;

            toolTip.SetToolTip(HelpIcon, "Help");
            toolTip.SetToolTip(SaveButton, "Save widget");
            toolTip.SetToolTip(MenuButton, "Widget menu");
            toolTip.SetToolTip(CloseButton, "Close widget");
            toolTip.SetToolTip(UnlockButton, "Unlock widget");
        }

        /// <summary>
        /// The tooltip is switched off after the help event is raised. Since one ToolTip serves
        /// every control in the strip, no tooltips show after this.
        /// </summary>
        private void HelpIcon_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(HelpClick, sender, e);
            toolTip.Active = false;
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(CloseClick, sender, e);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(SaveClick, sender, e);
        }

        /// <summary>
        /// The event is raised before the menu opens, so subscribers can change the menu items
        /// first. The offset places the menu at the button's left edge just below it, for example
        /// at y = 20 for a 20-pixel button.
        /// </summary>
        private void MenuButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(MenuClick, sender, e);
            this.ContextMenu.Show(MenuButton, new Point(0, MenuButton.Height));
        }

        private void UnlockButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(UnlockClick, sender, e);
        }

        /// <summary>
        /// Opens the user manual at the given topic.
        /// </summary>
        public void ShowHelp(string id)
        {
            this.InvokeIfRequired(() =>
            {
                // The topic name is the id with ".htm" appended, so an id of "charts" opens
                // "charts.htm" inside the file given by ManualUrl.
                System.Windows.Forms.Help.ShowHelp(null, UserManual.INSTANCE.ManualUrl, HelpNavigator.Topic, id + ".htm");
            });
        }

        public void ClearMenuItems()
        {
            this.InvokeIfRequired(() =>
            {
                // The items are copied into an array before Clear, so the dispose loop runs over a
                // fixed list rather than the live collection. Only this method disposes items;
                // RemoveMenuItem just detaches them.
                MenuItem[] items = new MenuItem[this.ContextMenu.MenuItems.Count];
                this.ContextMenu.MenuItems.CopyTo(items, 0);
                this.ContextMenu.MenuItems.Clear();
                foreach (MenuItem item in items)
                {
                    item.Dispose();
                }
            });
        }

        public void RemoveMenuItem(MenuItem item)
        {
            this.InvokeIfRequired(() =>
            {
                // A null item is skipped; no error is raised.
                if (item != null)
                {
                    this.ContextMenu.MenuItems.Remove(item);
                }
            });
        }

        /// <summary>
        /// Null lists are ignored. Each item goes through RemoveMenuItem, which also skips nulls.
        /// </summary>
        public void RemoveMenuItems(List<MenuItem> list)
        {
            this.InvokeIfRequired(() =>
            {
                if (list != null)
                {
                    foreach (MenuItem item in list)
                    {
                        RemoveMenuItem(item);
                    }
                }
            });
        }

        /// <summary>
        /// Items are appended in call order, so menu order follows the order of Add calls.
        /// </summary>
        public void AddMenuItem(MenuItem item)
        {
            this.InvokeIfRequired(() =>
            {
                if (item != null)
                {
                    this.ContextMenu.MenuItems.Add(item);
                }
            });
        }

        /// <summary>
        /// List and array overloads both hand each element to AddMenuItem, so null entries are
        /// skipped.
        /// </summary>
        public void AddMenuItems(List<MenuItem> list)
        {
            this.InvokeIfRequired(() =>
            {
                if (list != null)
                {
                    foreach (MenuItem item in list)
                    {
                        AddMenuItem(item);
                    }
                }
            });
        }

        public void AddMenuItems(MenuItem[] list)
        {
            this.InvokeIfRequired(() =>
            {
                if (list != null)
                {
                    foreach (MenuItem item in list)
                    {
                        AddMenuItem(item);
                    }
                }
            });
        }

        private void HighlightStyleButton(object sender, EventArgs e = null)
        {
            Button button = sender as Button;
            if (button != null)
            {
                button.BackColor = Theme.AccentSelection;
                button.ForeColor = Theme.TextPrimary;
            }
        }

        private void NormalStyleButton(object sender, EventArgs e = null)
        {
            Button button = sender as Button;
            if (button != null)
            {
                button.BackColor = Theme.SurfaceRaised;
                button.ForeColor = Theme.TextPrimary;
            }
        }

        /// <summary>
        /// Close gets StatusCritical in overlay mode and SurfaceHeader otherwise; every other
        /// button gets StatusCritical. The foreground is TextPrimary in all cases.
        /// </summary>
        private void UrgentStyleButton(object sender, EventArgs e = null)
        {
            Button button = sender as Button;
            if (button != null)
            {
                if (telemetryOverlayMode && button == CloseButton)
                {
                    button.BackColor = Theme.StatusCritical;
                }
                else
                {
                    button.BackColor = button == CloseButton ? Theme.SurfaceHeader : Theme.StatusCritical;
                }
                button.ForeColor = Theme.TextPrimary;
            }
        }

        private void TransparentStyleButton(object sender, EventArgs e = null)
        {
            Button button = sender as Button;
            if (button != null)
            {
                button.BackColor = Color.Transparent;
                button.ForeColor = Theme.TextPrimary;
            }
        }

        /// <summary>
        /// Marks the widget as saved: the text becomes "Saved", the resting style is used and
        /// clicks stop. EnableSaveButton reverses all three steps.
        /// </summary>
        public void DisableSaveButton()
        {
            this.InvokeIfRequired(() =>
            {
                SaveButton.Text = "Saved";
                NormalStyleButton(SaveButton, null);
                SaveButton.Enabled = false;
            });
        }

        public void EnableSaveButton()
        {
            this.InvokeIfRequired(() =>
            {
                SaveButton.Text = "Save";
                UrgentStyleButton(SaveButton, null);
                SaveButton.Enabled = true;
            });
        }

        /// <summary>
        /// The Hide/Show pairs set Enabled and Visible together. The SetXVisible methods further
        /// down change only Visible.
        /// </summary>
        public void HideSaveButton()
        {
            this.InvokeIfRequired(() =>
            {
                SaveButton.Enabled = false;
                SaveButton.Visible = false;
            });
        }

        public void ShowSaveButton()
        {
            this.InvokeIfRequired(() =>
            {
                SaveButton.Enabled = true;
                SaveButton.Visible = true;
            });
        }

        public void HideMenuButton()
        {
            this.InvokeIfRequired(() =>
            {
                MenuButton.Enabled = false;
                MenuButton.Visible = false;
            });
        }

        public void ShowUnlockButton()
        {
            this.InvokeIfRequired(() =>
            {
                UnlockButton.Enabled = true;
                UnlockButton.Visible = true;
            });
        }

        public void HideUnlockButton()
        {
            this.InvokeIfRequired(() =>
            {
                UnlockButton.Enabled = false;
                UnlockButton.Visible = false;
            });
        }

        public void ShowMenuButton()
        {
            this.InvokeIfRequired(() =>
            {
                MenuButton.Enabled = true;
                MenuButton.Visible = true;
            });
        }

        public void ShowHelpIcon()
        {
            this.InvokeIfRequired(() =>
            {
                HelpIcon.Enabled = true;
                HelpIcon.Visible = true;
            });
        }

        public void HideHelpIcon()
        {
            this.InvokeIfRequired(() =>
            {
                HelpIcon.Enabled = false;
                HelpIcon.Visible = false;
            });
        }

        /// <summary>
        /// Switches between the normal strip and the compact close-only overlay used on telemetry widgets.
        /// </summary>
        public void SetTelemetryOverlayMode(bool enabled)
        {
            // The background is forced back to transparent on both entry and exit from overlay
            // mode.
            this.InvokeIfRequired(() =>
            {
                telemetryOverlayMode = enabled;
                this.BackColor = Color.Transparent;
                flowLayoutPanelButtons.BackColor = Color.Transparent;

                // On entry every control except close is hidden and disabled. Close shrinks to
                // 18x18 with no margin and no border. Then close and the whole strip are hidden
                // until SetTelemetryOverlayVisible(true).
                if (enabled)
                {
                    SaveButton.Enabled = false;
                    SaveButton.Visible = false;
                    MenuButton.Enabled = false;
                    MenuButton.Visible = false;
                    UnlockButton.Enabled = false;
                    UnlockButton.Visible = false;
                    HelpIcon.Enabled = false;
                    HelpIcon.Visible = false;

                    CloseButton.Text = "x";
                    CloseButton.Width = 18;
                    CloseButton.Height = 18;
                    CloseButton.Margin = Padding.Empty;
                    CloseButton.FlatStyle = FlatStyle.Flat;
                    CloseButton.FlatAppearance.BorderSize = 0;
                    TransparentStyleButton(CloseButton, null);
                    CloseButton.Visible = false;
                    this.Visible = false;
                    return;
                }

                // Leaving overlay mode restores only the close button's 22x20 size and margin and
                // shows the strip. Save, menu, unlock and help stay hidden until their own Show or
                // Set calls.
                CloseButton.Width = 22;
                CloseButton.Height = 20;
                CloseButton.Margin = new Padding(1, 0, 0, 0);
                CloseButton.FlatStyle = FlatStyle.Flat;
                CloseButton.FlatAppearance.BorderSize = 0;
                CloseButton.Visible = true;
                this.Visible = true;
                TransparentStyleButton(CloseButton, null);
            });
        }

        public void SetTelemetryOverlayVisible(bool visible)
        {
            this.InvokeIfRequired(() =>
            {
                // Outside overlay mode this call changes nothing, so it cannot hide the normal
                // strip.
                if (!telemetryOverlayMode)
                {
                    return;
                }
                // Enabled and Visible follow the same flag, so a hidden overlay close button
                // cannot be clicked.
                CloseButton.Enabled = visible;
                CloseButton.Visible = visible;
                this.Visible = visible;
            });
        }

        public void SetHelpIconToolTip(string tooltip)
        {
            this.InvokeIfRequired(() =>
            {
                toolTip.SetToolTip(HelpIcon, tooltip);
            });
        }

        /// <summary>
        /// Does the same as EnableSaveButton for true and DisableSaveButton for false.
        /// </summary>
        public void SetSaveButtonEnabled(bool enabled)
        {
            this.InvokeIfRequired(() =>
            {
                if (enabled)
                {
                    SaveButton.Text = "Save";
                    UrgentStyleButton(SaveButton, null);
                    SaveButton.Enabled = true;
                    return;
                }
                SaveButton.Text = "Saved";
                NormalStyleButton(SaveButton, null);
                SaveButton.Enabled = false;
            });
        }

        public void SetSaveButtonVisible(bool visibility)
        {
            this.InvokeIfRequired(() =>
            {
                SaveButton.Visible = visibility;
            });
        }

        public void SetMenuButtonVisible(bool visibility)
        {
            this.InvokeIfRequired(() =>
            {
                MenuButton.Visible = visibility;
            });
        }

        public void SetUnlockButtonVisible(bool visibility)
        {
            this.InvokeIfRequired(() =>
            {
                UnlockButton.Visible = visibility;
            });
        }

        /// <summary>
        /// Only Enabled changes here. Visibility is set separately, which is how the constructor
        /// can leave the icon clickable but hidden.
        /// </summary>
        public void SetHelpIconButtonEnabled(bool enabled)
        {
            this.InvokeIfRequired(() =>
            {
                HelpIcon.Enabled = enabled;
            });
        }

        public void SetHelpIconButtonVisible(bool visibility)
        {
            this.InvokeIfRequired(() =>
            {
                HelpIcon.Visible = visibility;
            });
        }

        /// <summary>
        /// Disposes components, which includes the ToolTip, before the base control and its child
        /// buttons are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the panel, four buttons, help picture and balloon tooltip and adds them to the
        /// panel in the order close, save, menu, unlock, help. With RightToLeft flow, close
        /// therefore sits rightmost and help leftmost. Layout is suspended while properties are set
        /// and resumed at the end. Several texts, sizes and margins set here are overwritten by the
        /// constructor afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.flowLayoutPanelButtons = new FlowLayoutPanel();
            this.CloseButton = new Button();
            this.SaveButton = new Button();
            this.MenuButton = new Button();
            this.UnlockButton = new Button();
            this.HelpIcon = new PictureBox();
            this.toolTip = new ToolTip(this.components);
            this.flowLayoutPanelButtons.SuspendLayout();
            ((ISupportInitialize)this.HelpIcon).BeginInit();
            this.SuspendLayout();
            //
            // flowLayoutPanelButtons
            //
            this.flowLayoutPanelButtons.AutoSize = true;
            this.flowLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanelButtons.BackColor = Color.Transparent;
            this.flowLayoutPanelButtons.Controls.Add(this.CloseButton);
            this.flowLayoutPanelButtons.Controls.Add(this.SaveButton);
            this.flowLayoutPanelButtons.Controls.Add(this.MenuButton);
            this.flowLayoutPanelButtons.Controls.Add(this.UnlockButton);
            this.flowLayoutPanelButtons.Controls.Add(this.HelpIcon);
            this.flowLayoutPanelButtons.Dock = DockStyle.Fill;
            this.flowLayoutPanelButtons.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanelButtons.Location = new Point(0, 0);
            this.flowLayoutPanelButtons.Margin = new Padding(0);
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            this.flowLayoutPanelButtons.Size = new Size(178, 22);
            this.flowLayoutPanelButtons.TabIndex = 5;
            //
            // CloseButton
            //
            this.CloseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.CloseButton.AutoSize = true;
            this.CloseButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.CloseButton.BackColor = Color.Transparent;
            this.CloseButton.FlatStyle = FlatStyle.Popup;
            this.CloseButton.Font = new Font("Microsoft Sans Serif", 6.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.CloseButton.ForeColor = Color.White;
            this.CloseButton.Location = new Point(156, 0);
            this.CloseButton.Margin = new Padding(0);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new Size(22, 22);
            this.CloseButton.TabIndex = 0;
            this.CloseButton.Text = "X";
            this.CloseButton.UseVisualStyleBackColor = false;
            //
            // SaveButton
            //
            this.SaveButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SaveButton.AutoSize = true;
            this.SaveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.SaveButton.BackColor = Color.LightGray;
            this.SaveButton.FlatStyle = FlatStyle.Popup;
            this.SaveButton.Font = new Font("Microsoft Sans Serif", 6.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.SaveButton.ForeColor = Color.Black;
            this.SaveButton.Location = new Point(115, 0);
            this.SaveButton.Margin = new Padding(0);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new Size(41, 22);
            this.SaveButton.TabIndex = 2;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = false;
            //
            // MenuButton
            //
            this.MenuButton.AutoSize = true;
            this.MenuButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.MenuButton.BackColor = Color.LightGray;
            this.MenuButton.FlatStyle = FlatStyle.Popup;
            this.MenuButton.Font = new Font("Microsoft Sans Serif", 6.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.MenuButton.ForeColor = Color.Black;
            this.MenuButton.Location = new Point(72, 0);
            this.MenuButton.Margin = new Padding(0);
            this.MenuButton.Name = "MenuButton";
            this.MenuButton.Size = new Size(43, 22);
            this.MenuButton.TabIndex = 3;
            this.MenuButton.Text = "Menu";
            this.MenuButton.UseVisualStyleBackColor = false;
            //
            // UnlockButton
            //
            this.UnlockButton.AutoSize = true;
            this.UnlockButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.UnlockButton.BackColor = Color.LightGray;
            this.UnlockButton.FlatStyle = FlatStyle.Popup;
            this.UnlockButton.Font = new Font("Microsoft Sans Serif", 6.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.UnlockButton.ForeColor = Color.Black;
            this.UnlockButton.Location = new Point(22, 0);
            this.UnlockButton.Margin = new Padding(0);
            this.UnlockButton.Name = "UnlockButton";
            this.UnlockButton.Size = new Size(50, 22);
            this.UnlockButton.TabIndex = 5;
            this.UnlockButton.Text = "Unlock";
            this.UnlockButton.UseVisualStyleBackColor = false;
            //
            // HelpIcon
            //
            this.HelpIcon.BackgroundImage = global::FENLAVIK.Properties.Resources.Question32;
            this.HelpIcon.BackgroundImageLayout = ImageLayout.Stretch;
            this.HelpIcon.Location = new Point(0, 0);
            this.HelpIcon.Margin = new Padding(0);
            this.HelpIcon.Name = "HelpIcon";
            this.HelpIcon.Size = new Size(22, 22);
            this.HelpIcon.TabIndex = 4;
            this.HelpIcon.TabStop = false;
            //
            // toolTip
            //
            this.toolTip.AutomaticDelay = 0;
            this.toolTip.IsBalloon = true;
            this.toolTip.UseAnimation = false;
            this.toolTip.UseFading = false;
            //
            // WidgetMenu
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.flowLayoutPanelButtons);
            this.Name = "WidgetMenu";
            this.Size = new Size(178, 22);
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.flowLayoutPanelButtons.PerformLayout();
            ((ISupportInitialize)this.HelpIcon).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
