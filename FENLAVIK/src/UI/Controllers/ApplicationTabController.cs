/*
 * Keeps a layout tab's canvas in step with its tab model and the connected device's data. When the
 * view's tab is selected, a control is built for each widget in the tab; afterwards, tab-model
 * events add, dispose or clear controls one at a time. Drop requests from the canvas picker become
 * new widgets placed at a clamped point in the model's tab. The controller also tracks an ordered
 * list of focusable controls and the controls showing the fueling and ignition 2D tables, which
 * three keyboard shortcuts use to move focus. The tab is shown or hidden depending on whether the
 * application model holds device data.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Models;
using FENLAVIK.UI.Component;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Main;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Util;
using FENLAVIK.Util.Events;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENLAVIK.UI.Controllers
{
    public class ApplicationTabController
    {
        private IApplicationTabView ApplicationTabView { get; set; }
        private IApplicationTabModel ApplicationTabModel { get; set; }
        /// <summary>
        /// Maps each widget to the control built for it. WidgetRemoved uses this map to find the
        /// control to dispose.
        /// </summary>
        private Dictionary<Widget, IBasicControl> WidgetControls { get; set; } = new Dictionary<Widget, IBasicControl>();
        /// <summary>
        /// Holds focusable controls in the order they were added, which is the order the jump-next
        /// and jump-previous shortcuts walk.
        /// </summary>
        private List<IBasicControl> FocusableWidgetControls { get; set; } = new List<IBasicControl>();
        private IApplicationModel ApplicationModel { get; set; }
        /// <summary>
        /// Controls hosting the 2D tables flagged as fueling and as ignition, or null when none is
        /// shown. If several flagged tables are present, the last one added wins.
        /// </summary>
        private IBasicControl FuelTable, IgnitionTable;

        public ApplicationTabController(IApplicationTabView applicationTabView, IApplicationTabModel applicationTabModel, IApplicationModel applicationModel)
        {
            ApplicationTabView = applicationTabView;
            ApplicationTabModel = applicationTabModel;
            ApplicationModel = applicationModel;
            // The factory is assigned before any widget control can be requested from the view.
            ApplicationTabView.WidgetControlFactory = new WidgetControlFactory(ApplicationModel);

            ApplicationTabView.TabSelected += ApplicationTabView_TabSelected;
            ApplicationTabView.TabDeselected += ApplicationTabView_TabDeselected;
            ApplicationTabView.AddDroRequested += ApplicationTabView_AddDroRequested;
            ApplicationTabView.AddTableRequested += ApplicationTabView_AddTableRequested;
            ApplicationTabView.Disposed += ApplicationTabView_Disposed;

            // Shows the tab now only if device data is already loaded. Later loads and unloads
            // arrive through ApplicationModel_PropertyChanged.
            if (ApplicationModel.DeviceDataModel != null)
            {
                ApplicationTabView.ShowTab();
            }

            RefreshCanvasPickerItems();
            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            ApplicationTabModel.WidgetAdded += ApplicationTabModel_WidgetAdded;
            ApplicationTabModel.WidgetRemoved += ApplicationTabModel_WidgetRemoved;
            ApplicationTabModel.WidgetsCleared += ApplicationTabModel_WidgetsCleared;

            // Bind keyboard shortcuts
            ApplicationModel.ShortcutsModel.Bind(ApplicationModel.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcut(KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_NEXT), OnKeyboardShortcutTriggered);
            // All three shortcuts share one handler, which tells them apart by Id.
            // ApplicationTabView_Disposed unbinds the same three.
            ApplicationModel.ShortcutsModel.Bind(ApplicationModel.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcut(KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_PREVIOUS), OnKeyboardShortcutTriggered);
            ApplicationModel.ShortcutsModel.Bind(ApplicationModel.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcut(KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_IGN_FUEL), OnKeyboardShortcutTriggered);
        }

        /// <summary>
        /// Hands the device's data links and tables to the canvas picker. A null anywhere in either
        /// chain yields an empty list, so the picker is emptied when there is no device data.
        /// </summary>
        private void RefreshCanvasPickerItems()
        {
            ApplicationTabView.SetAvailableDefItems(
                ApplicationModel.DeviceDataModel?.AllDataLinks?.Values?.ToList() ?? new List<Models.Data.DataLink.DataLinkModel>(),
                ApplicationModel.DeviceDataModel?.AllTables?.Values?.ToList() ?? new List<Models.Data.Table.TableModel>());
        }

        /// <summary>
        /// Turns a data link dropped on the canvas into a digital readout widget with that one link
        /// at 2 decimal places and the default readout size. The drop is ignored when the tab or
        /// the link is missing.
        /// </summary>
        private void ApplicationTabView_AddDroRequested(object sender, CanvasAddDataLinkEventArgs e)
        {
            if (ApplicationTabModel.Tab == null || e?.DataLinkModel == null)
            {
                return;
            }

            DigitalReadoutWidget digitalReadoutWidget = new DigitalReadoutWidget();
            digitalReadoutWidget.DataLinks.Add(new DataLink
            {
                Id = e.DataLinkModel.Id,
                DecimalPlaces = 2
            });

            digitalReadoutWidget.Width = WidgetCreator.DefaultDigitalReadoutWidgetSize.Width;
            digitalReadoutWidget.Height = WidgetCreator.DefaultDigitalReadoutWidgetSize.Height;
            AddWidgetAtCanvasPoint(digitalReadoutWidget, e.LayoutLocation, e.VisibleLayoutBounds);
        }

        /// <summary>
        /// A table with exactly one row becomes a 1D table widget; any other row count becomes a 2D
        /// table widget. Each gets its matching default size and is placed at the drop point.
        /// </summary>
        private void ApplicationTabView_AddTableRequested(object sender, CanvasAddTableEventArgs e)
        {
            if (ApplicationTabModel.Tab == null || e?.TableModel == null)
            {
                return;
            }

            Widget widget;
            if (e.TableModel.Rows == 1)
            {
                widget = new Table1DWidget
                {
                    Table = new Table { Id = e.TableModel.Id },
                    Width = WidgetCreator.Default1DTableWidgetSize.Width,
                    Height = WidgetCreator.Default1DTableWidgetSize.Height
                };
            }
            else
            {
                widget = new Table2DWidget
                {
                    Table = new Table { Id = e.TableModel.Id },
                    Width = WidgetCreator.Default2DTableWidgetSize.Width,
                    Height = WidgetCreator.Default2DTableWidgetSize.Height
                };
            }

            AddWidgetAtCanvasPoint(widget, e.LayoutLocation, e.VisibleLayoutBounds);
        }

        /// <summary>
        /// The position is set before the widget joins the tab's list, so it is already placed when
        /// added. Callers check beforehand that Tab is not null.
        /// </summary>
        private void AddWidgetAtCanvasPoint(Widget widget, Point layoutLocation, Rectangle visibleBounds)
        {
            Point clampedLocation = ClampWidgetLocation(layoutLocation, visibleBounds, widget);
            widget.X = clampedLocation.X;
            widget.Y = clampedLocation.Y;
            ApplicationTabModel.Tab.Widgets.Add(widget);
        }

        /// <summary>
        /// Keeps the drop point inside the visible layout bounds so that at most 80 pixels of the
        /// widget along each axis is guaranteed to stay visible. Example: with bounds Left 0 and
        /// Right 500 and a widget 200 wide, the bounded width is 80 and maxX is 420. A drop at X
        /// 470 becomes 420, and a drop at X -10 becomes 0. With empty bounds, only negative
        /// coordinates are raised to 0.
        /// </summary>
        private static Point ClampWidgetLocation(Point location, Rectangle visibleBounds, Widget widget)
        {
            if (visibleBounds.Width <= 0 || visibleBounds.Height <= 0)
            {
                return new Point(Math.Max(0, location.X), Math.Max(0, location.Y));
            }

            int boundedWidth = Math.Min(Math.Max(1, widget.Width), 80);
            int boundedHeight = Math.Min(Math.Max(1, widget.Height), 80);

            // When the visible area is narrower than the bounded size, the limit falls back to the
            // left or top edge. For example, Left 100, Right 150 and width 80 give max(100, 70) =
            // 100, pinning the widget to the left edge.
            int maxX = Math.Max(visibleBounds.Left, visibleBounds.Right - boundedWidth);
            int maxY = Math.Max(visibleBounds.Top, visibleBounds.Bottom - boundedHeight);

            int clampedX = Math.Max(visibleBounds.Left, Math.Min(location.X, maxX));
            int clampedY = Math.Max(visibleBounds.Top, Math.Min(location.Y, maxY));

            return new Point(clampedX, clampedY);
        }

        /// <summary>
        /// Moves focus in response to the three bound shortcuts, picking the branch by shortcut Id.
        /// </summary>
        private void OnKeyboardShortcutTriggered(object sender, IShortcut e)
        {
            if (e.Id == KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_NEXT)
            {
                // Search for current widget focused, then set focus on the next one.
                int currWidgetIndex = 0;
                // Finds the first control that has focus itself or contains it. Example: with
                // three controls and the third focused, the index goes 2 → 3 and then wraps to 0.
                for (int i = 0; i < FocusableWidgetControls.Count; i++)
                {
                    if (FocusableWidgetControls[i].HasOrContainsFocus())
                    {
                        currWidgetIndex = i;
                        break;
                    }
                }

                // Jump to the widget next to the one currently focused.
                currWidgetIndex++;

                // Reset back to the first widget once past the last one.
                if (currWidgetIndex >= FocusableWidgetControls.Count)
                {
                    currWidgetIndex = 0;
                }

                // With an empty list the index wraps to 0, and this check then fails, so nothing
                // is focused.
                if (currWidgetIndex < FocusableWidgetControls.Count)
                {
                    FocusableWidgetControls[currWidgetIndex].FocusControl();
                }
            }
            else if (e.Id == KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_PREVIOUS)
            {
                // Search for current widget focused, then set focus on the previous one.
                int currWidgetIndex = 0;
                // Example: with the first control focused, the index goes 0 → -1 and wraps to the
                // last control.
                for (int i = 0; i < FocusableWidgetControls.Count; i++)
                {
                    if (FocusableWidgetControls[i].HasOrContainsFocus())
                    {
                        currWidgetIndex = i;
                        break;
                    }
                }

                // Jump to the widget previous of the one currently focused.
                currWidgetIndex--;

                // Reset to the end if negative.
                if (currWidgetIndex < 0)
                {
                    currWidgetIndex = FocusableWidgetControls.Count - 1;
                }

                // With an empty list, Count - 1 is -1, so this check skips the focus call.
                if (currWidgetIndex >= 0 && currWidgetIndex < FocusableWidgetControls.Count)
                {
                    FocusableWidgetControls[currWidgetIndex].FocusControl();
                }
            }
            else if (e.Id == KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_IGN_FUEL && IgnitionTable != null && FuelTable != null)
            {
                // Set focus to the ignition or fuel table based on which one or neither is currently focused.
                if (FuelTable.HasOrContainsFocus())
                {
                    IgnitionTable?.FocusControl();
                }
                else
                {
                    FuelTable.FocusControl();
                }
            }
        }

        /// <summary>
        /// Drops every control and table reference and empties the view. These are the same steps
        /// as on tab deselection.
        /// </summary>
        private void ApplicationTabModel_WidgetsCleared(object sender, EventArgs e)
        {
            FuelTable = null;
            IgnitionTable = null;
            WidgetControls.Clear();
            FocusableWidgetControls.Clear();
            ApplicationTabView.ClearWidgets();
        }

        /// <summary>
        /// Builds the control for a single newly added widget, following the same steps as the
        /// per-widget loop in ApplicationTabView_TabSelected.
        /// </summary>
        private void ApplicationTabModel_WidgetAdded(object sender, Widget w)
        {
            IBasicControl control = ApplicationTabView.AddWidgetControl(w, ApplicationTabModel.Settings);
            // A gauge widget has no control and stays in the model only.
            if (control == null)
                return;
            // Close from the widget menu removes the widget from the tab's list and clears the
            // fuel or ignition reference if this control held it. The lambda captures both the
            // widget and its control.
            control.WidgetMenu.CloseClick += (s, ev) =>
            {
                ApplicationTabModel.Tab.Widgets.Remove(w);
                if (control == FuelTable)
                {
                    FuelTable = null;
                }
                if (control == IgnitionTable)
                {
                    IgnitionTable = null;
                }
            };

            // Indexer assignment replaces an earlier entry for the same widget instead of
            // throwing.
            WidgetControls[w] = control;

            if (control.ShouldGrabFocus)
            {
                FocusableWidgetControls.Add(control);
            }

            if (w is Table2DWidget tableWidget)
            {
                // A table flagged as both fueling and ignition makes this control both references.
                if (ApplicationModel.DeviceDataModel.AllTables[tableWidget.Table.Id].IsFuelingTable())
                {
                    FuelTable = control;
                }
                if (ApplicationModel.DeviceDataModel.AllTables[tableWidget.Table.Id].IsIgnitionTable())
                {
                    IgnitionTable = control;
                }
            }
        }

        /// <summary>
        /// Disposes the widget's control and drops it from both lists. A widget that has no entry
        /// in the map leaves everything unchanged.
        /// </summary>
        private void ApplicationTabModel_WidgetRemoved(object sender, Widget widget)
        {
            IBasicControl control = null;
            if (WidgetControls.TryGetValue(widget, out control))
            {
                control.DisposeControl();
                WidgetControls.Remove(widget);
                FocusableWidgetControls.Remove(control);
            }
        }

        /// <summary>
        /// Tears down all controls when the tab is deselected. ApplicationTabView_TabSelected
        /// rebuilds them from the model, so controls exist only while the tab is selected.
        /// </summary>
        private void ApplicationTabView_TabDeselected(object sender, EventArgs e)
        {
            FuelTable = null;
            IgnitionTable = null;
            WidgetControls.Clear();
            FocusableWidgetControls.Clear();
            ApplicationTabView.ClearWidgets();
        }

        /// <summary>
        /// Marks this tab as the application's current tab, refreshes the picker and builds a
        /// control for each widget. Widgets without a control are skipped. Reading a 2D table
        /// widget here relies on DeviceDataModel being set.
        /// </summary>
        private void ApplicationTabView_TabSelected(object sender, EventArgs ev)
        {
            ApplicationModel.CurrentTab = ApplicationTabModel.Tab;

            RefreshCanvasPickerItems();

            foreach (Widget w in (ApplicationTabModel.Tab.Widgets))
            {
                IBasicControl control = ApplicationTabView.AddWidgetControl(w, ApplicationTabModel.Settings);
                if (control == null)
                    continue;
                control.WidgetMenu.CloseClick += (s, e) =>
                {
                    ApplicationTabModel.Tab.Widgets.Remove(w);
                    if (control == FuelTable)
                    {
                        FuelTable = null;
                    }
                    if (control == IgnitionTable)
                    {
                        IgnitionTable = null;
                    }
                };

                WidgetControls[w] = control;

                if (control.ShouldGrabFocus)
                {
                    FocusableWidgetControls.Add(control);
                }

                if (w is Table2DWidget tableWidget)
                {
                    if (ApplicationModel.DeviceDataModel.AllTables[tableWidget.Table.Id].IsFuelingTable())
                    {
                        FuelTable = control;
                    }
                    if (ApplicationModel.DeviceDataModel.AllTables[tableWidget.Table.Id].IsIgnitionTable())
                    {
                        IgnitionTable = control;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the shortcut bindings and the handlers added in the constructor, apart from this
        /// Disposed handler itself.
        /// </summary>
        private void ApplicationTabView_Disposed(object sender, EventArgs e)
        {
            ApplicationModel.ShortcutsModel.Unbind(ApplicationModel.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcut(KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_NEXT), OnKeyboardShortcutTriggered);
            ApplicationModel.ShortcutsModel.Unbind(ApplicationModel.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcut(KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_PREVIOUS), OnKeyboardShortcutTriggered);
            ApplicationModel.ShortcutsModel.Unbind(ApplicationModel.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcut(KeyboardShortcutsIds.LAYOUT_WIDGET_JUMP_IGN_FUEL), OnKeyboardShortcutTriggered);

            this.ApplicationTabView.TabSelected -= ApplicationTabView_TabSelected;
            this.ApplicationTabView.TabDeselected -= ApplicationTabView_TabDeselected;
            this.ApplicationTabView.AddDroRequested -= ApplicationTabView_AddDroRequested;
            this.ApplicationTabView.AddTableRequested -= ApplicationTabView_AddTableRequested;

            ApplicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
            ApplicationTabModel.WidgetAdded -= ApplicationTabModel_WidgetAdded;
            ApplicationTabModel.WidgetRemoved -= ApplicationTabModel_WidgetRemoved;
            ApplicationTabModel.WidgetsCleared -= ApplicationTabModel_WidgetsCleared;
        }

        /// <summary>
        /// Reacts only to DeviceDataModel changes: it refreshes the picker first, then shows the
        /// tab if device data is present or hides it if not.
        /// </summary>
        private void ApplicationModel_PropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)))
            {
                RefreshCanvasPickerItems();
                if (ApplicationModel.DeviceDataModel != null)
                {
                    ShowTab();
                }
                else
                {
                    HideTab();
                }
            }
        }

        /// <summary>
        /// Public pass-throughs to the view, also called from ApplicationModel_PropertyChanged.
        /// </summary>
        public void ShowTab()
        {
            ApplicationTabView.ShowTab();
        }

        public void HideTab()
        {
            ApplicationTabView.HideTab();
        }
    }
}
