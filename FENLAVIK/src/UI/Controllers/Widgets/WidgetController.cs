/*
 * Base controller that ties a panel view to its model and to a layout widget. The constructor
 * subscribes to the view's focus, disposal and menu events and to the model's property events.
 * When the model's Widget property changes, the changing step detaches layout tracking from the
 * old widget and calls OnWidgetClear. The changed step copies the new widget's position and size
 * into the view, attaches tracking and calls OnWidgetDisplay. From then on, moving or resizing the
 * view writes back into the widget. Disposal removes the menu, model and layout subscriptions.
 * Subclasses supply display and clear, and may override the empty hooks.
 */
using System;
using System.Drawing;
using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Controllers.Widgets
{
    /// <summary>
    /// Base for every panel controller: keeps the view's position and size in the layout widget and
    /// drives border colours.
    /// </summary>
    abstract public class WidgetController<V, M, W>
        where V : IBasicControl
        where M : IWidgetModel<W>
        where W : Widget
    {
        /// <summary>
        /// These colours are shared with subclasses, which choose among them for focus, success and
        /// failure feedback. Transparent as the default hides the border when the panel is idle.
        /// </summary>
        protected Color BorderColorFocused { get; } = Color.DeepSkyBlue;
        protected Color BorderColorDefault { get; } = Color.Transparent;
        protected Color BorderColorSuccess { get; } = Color.Green;
        protected Color BorderColorFail { get; } = Color.DarkRed;

        /// <summary>
        /// View and Model are set only in the constructor, so every handler works on the same pair
        /// for the controller's lifetime.
        /// </summary>
        public V View { get; private set; }
        public M Model { get; private set; }

        public WidgetController(V view, M model)
        {
            // Throws before any subscription, so a half-wired controller never exists.
            if (view == null) throw new NullReferenceException("View is null");
            if (model == null) throw new NullReferenceException("Model is null");

            View = view;
            Model = model;

            // Handlers are virtual methods, so a subclass override receives these events without
            // subscribing again.
            View.Enter += OnViewEnter;
            View.Leave += OnViewLeave;
            View.Disposed += OnViewDisposed;

            View.WidgetMenu.SetHelpIconToolTip("Open Manual");
            View.WidgetMenu.SaveClick += OnSaveClick;
            View.WidgetMenu.UnlockClick += OnUnlockClick;
            View.WidgetMenu.HelpClick += OnHelpClick;
            View.WidgetMenu.MenuClick += OnMenuClick;
            View.WidgetMenu.CloseClick += OnCloseClick;

            // Widget tracking starts only through these model events; nothing sizes the view until
            // the model's Widget property changes.
            Model.PropertyChanging += OnModelPropertyChanging;
            Model.PropertyChanged += OnModelPropertyChanged;
        }

        protected virtual void OnViewLeave(object sender, EventArgs e)
        {
            View.SetBorderColor(BorderColorDefault);
        }

        protected virtual void OnViewEnter(object sender, EventArgs e)
        {
            View.SetBorderColor(BorderColorFocused);
        }
        /// <summary>
        /// Disposing the control raises Disposed, which runs OnViewDisposed and does the unhooking.
        /// </summary>
        private void OnCloseClick(object sender, EventArgs e)
        {
            View.DisposeControl();
        }

        protected virtual void OnViewDisposed(object sender, EventArgs e)
        {
            // CloseClick is not unhooked here.
            View.Disposed -= OnViewDisposed;
            View.SizeChanged -= OnViewSizeChanged;
            View.LocationChanged -= OnViewLocationChanged;

            View.WidgetMenu.SaveClick -= OnSaveClick;
            View.WidgetMenu.UnlockClick -= OnUnlockClick;
            View.WidgetMenu.HelpClick -= OnHelpClick;
            View.WidgetMenu.MenuClick -= OnMenuClick;

            Model.PropertyChanging -= OnModelPropertyChanging;
            Model.PropertyChanged -= OnModelPropertyChanged;

            // Widget handlers are removed from whatever widget is current at disposal.
            W widget = Model.Widget;
            if (widget != null)
            {
                widget.PropertyChanging -= OnWidgetPropertyChanging;
                widget.PropertyChanged -= OnWidgetPropertyChanged;
            }
        }

        /// <summary>
        /// With a null oldValue nothing happens, so the first widget assignment is handled entirely
        /// by OnModelWidgetChanged.
        /// </summary>
        protected virtual void OnModelWidgetChanging(W oldValue, W newValue)
        {
            if (oldValue != null)
            {
                // Layout tracking stops before clearing so the old widget gets no writes from the
                // view.
                View.SizeChanged -= OnViewSizeChanged;
                View.LocationChanged -= OnViewLocationChanged;
                oldValue.PropertyChanged -= OnWidgetPropertyChanged;
                oldValue.PropertyChanging -= OnWidgetPropertyChanging;
                OnWidgetClear(oldValue);
            }
        }

        /// <summary>
        /// With a null newValue the view keeps its last location and size, and no layout tracking
        /// is attached.
        /// </summary>
        protected virtual void OnModelWidgetChanged(W oldValue, W newValue)
        {
            if (newValue != null)
            {
                // Location and size are applied before the change handlers attach, so applying
                // them does not write back into the widget.
                View.Location = new Point(newValue.X, newValue.Y);
                View.Size = new Size(newValue.Width, newValue.Height);
                View.SizeChanged += OnViewSizeChanged;
                View.LocationChanged += OnViewLocationChanged;
                newValue.PropertyChanged += OnWidgetPropertyChanged;
                // Adds the changing handler, so OnWidgetPropertyChanging is called for the new widget.
                newValue.PropertyChanging += OnWidgetPropertyChanging;
                OnWidgetDisplay(newValue);
            }
        }

        protected virtual void OnModelPropertyChanging(object sender, PropertyValueChangingEventArgs e)
        {
            // The property name must match exactly. Other names pass through here untouched, so
            // subclasses can handle them after calling base.
            if (e.PropertyName.Equals("Widget"))
            {
                // A null value passes the cast. A value of another type makes the cast throw.
                OnModelWidgetChanging((W)e.OldValue, (W)e.NewValue);
            }
        }
        protected virtual void OnModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Widget"))
            {
                OnModelWidgetChanged((W)e.OldValue, (W)e.NewValue);
            }
        }

        protected abstract void OnWidgetDisplay(W newWidget);
        protected abstract void OnWidgetClear(W oldWidget);

        /// <summary>
        /// This handler only writes while a widget is attached, so moves made with no widget are
        /// not recorded.
        /// </summary>
        protected virtual void OnViewLocationChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                // Stores the position in scrolled-content coordinates: view at X 50 with scroll
                // offset -100 gives X 150.
                Point scrollPos = View.GetAutoScrollPosition();
                Model.Widget.X = View.Location.X - scrollPos.X;
                Model.Widget.Y = View.Location.Y - scrollPos.Y;
            }
        }

        /// <summary>
        /// Only runs while a widget is attached; otherwise resizing is not recorded.
        /// </summary>
        protected virtual void OnViewSizeChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                // Unlike location, size needs no scroll correction. For example, resizing the view
                // to 400 by 300 stores Width 400 and Height 300.
                Model.Widget.Width = View.Size.Width;
                Model.Widget.Height = View.Size.Height;
            }
        }

        /// <summary>
        /// These hooks are empty, so subclasses override only the ones they need. The constructor
        /// subscribes them in every case.
        /// </summary>
        protected virtual void OnMenuClick(object sender, EventArgs ev) { }
        protected virtual void OnHelpClick(object sender, EventArgs ev) { }
        protected virtual void OnUnlockClick(object sender, EventArgs ev) { }
        protected virtual void OnSaveClick(object sender, EventArgs ev) { }
        /// <summary>
        /// This handler is attached to whichever widget is current, through OnModelWidgetChanged.
        /// </summary>
        protected virtual void OnWidgetPropertyChanged(object sender, PropertyValueChangedEventArgs e) { }
        protected virtual void OnWidgetPropertyChanging(object sender, PropertyValueChangingEventArgs e) { }
    }
}
