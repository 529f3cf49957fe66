using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets
{
    /// <summary>
    /// Represents a widget model.
    /// </summary>
    /// <typeparam name="W">The type of widget that this widget model is for.</typeparam>
    public class WidgetModel<W>: BindableBase, IWidgetModel<W> where W: Widget
    {
        #region Fields

        /// <summary>
        /// The backing field for property <see cref="Widget"/>.
        /// </summary>
        private W widget;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the widget to display.
        /// </summary>
        public W Widget
        {
            get { return this.widget; }
            // SetProperty routes the change through OnPropertyChanged under the name "Widget".
            // Derived models rely on that exact name to recompute their data ids.
            set { SetProperty(ref this.widget, value); }
        }

        #endregion
    }
}
