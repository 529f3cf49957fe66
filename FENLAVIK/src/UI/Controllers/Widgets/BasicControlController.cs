using FENLAVIK.UI.Views.Widgets;
using System;
using System.ComponentModel;

namespace FENLAVIK.UI.Controllers.Widgets
{
    /// <summary>
    /// Responsible for managing basic graphics operations.
    /// </summary>
    public class BasicControlController
    {
        /// <summary>
        /// The view
        /// </summary>
        private IBasicControl View;

        /// <summary>
        /// Creates a new instance of <see cref="BasicControlController"/>.
        /// </summary>
        /// <param name="view">The view.</param>
        public BasicControlController(IBasicControl view)
        {
            View = view;

            // The view starts from the current saved settings; later changes reach it through
            // SettingsDefault_PropertyChanged.
            View.LocationGridSnap = Properties.Settings.Default.LocationGridSnap;
            View.ResizeGridSnap = Properties.Settings.Default.ResizeGridSnap;
            View.GridSize = Properties.Settings.Default.GridSize;

            View.Disposed += View_Disposed;
            // Settings.Default is application-wide and outlives the view, so this handler must be
            // detached on dispose or it keeps the controller and the view alive.
            Properties.Settings.Default.PropertyChanged += SettingsDefault_PropertyChanged;
        }

        /// <summary>
        /// Handles the Disposed event of the View control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void View_Disposed(object sender, EventArgs e)
        {
            View.Disposed -= View_Disposed;
            Properties.Settings.Default.PropertyChanged -= SettingsDefault_PropertyChanged;
        }

        /// <summary>
        /// Handles the PropertyChanged event of the SettingsDefault control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void SettingsDefault_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the three grid settings are forwarded; other property names are ignored.
            if (e.PropertyName.Equals(nameof(Properties.Settings.Default.LocationGridSnap)))
            {
                View.LocationGridSnap = Properties.Settings.Default.LocationGridSnap;
            }
            else if (e.PropertyName.Equals(nameof(Properties.Settings.Default.ResizeGridSnap)))
            {
                View.ResizeGridSnap = Properties.Settings.Default.ResizeGridSnap;
            }
            else if (e.PropertyName.Equals(nameof(Properties.Settings.Default.GridSize)))
            {
                View.GridSize = Properties.Settings.Default.GridSize;
            }
        }
    }
}
