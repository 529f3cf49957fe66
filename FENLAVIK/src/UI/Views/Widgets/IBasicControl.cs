using System;
using System.Drawing;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Widgets
{
    /// <summary>
    /// Base contract for dashboard widgets, covering menu, dialogs, placement, grid snapping and
    /// focus.
    /// </summary>
    public interface IBasicControl
    {
        IMessageBoxDialog DialogBuilder { get; }

        IWidgetMenu WidgetMenu { get; }

        void SetVisible(bool visibility);

        void SetBorderColor(Color color);

        event EventHandler Enter;

        event EventHandler Leave;

        // Called when the component is disposed
        event EventHandler Disposed;

        // Size
        Size Size { get; set; }

        event EventHandler SizeChanged;

        // Location
        Point Location { get; set; }

        event EventHandler LocationChanged;

        // Grid Snap
        bool LocationGridSnap { get; set; }

        /// <summary>
        /// Grid snapping for moving and resizing works with GridSize as the step.
        /// </summary>
        bool ResizeGridSnap { get; set; }

        int GridSize { get; set; }

        /// <summary>
        /// Raised when the widget's control menu should be shown.
        /// </summary>
        event EventHandler ControlShowMenu;

        /// <summary>
        /// Returns <c>true</c> if the widget should grab user focus when the
        /// close button is pressed.
        /// </summary>
        bool ShouldGrabFocus { get; }

        /// <summary>
        /// Releases all resources of the view that are not released by the
        /// dispose event.
        /// </summary>
        void DisposeControl();

        /// <summary>
        /// Focus the widget control so it receives keyboard events. Returns
        /// <c>true</c> if the focus was moved.
        /// </summary>
        bool FocusControl();

        /// <summary>
        /// Returns <c>true</c> if this widget or one of its children has the
        /// user focus.
        /// </summary>
        bool HasOrContainsFocus();

        /// <summary>
        /// Returns the current auto scroll position of the control.
        /// </summary>
        Point GetAutoScrollPosition();
    }
}
