/*
 * Hosts a swappable WPF view inside a WinForms control: LoadSurface disposes any previous surface,
 * shows the new surface's view in a fill-docked ElementHost, then binds the view model. Disposal
 * releases the current surface before the host.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FENLAVIK.UI.Hybrid
{
    public sealed class HybridSurfaceHost : UserControl
    {
        private readonly ElementHost elementHost;
        private IHybridSurface surface;

        public HybridSurfaceHost()
        {
            elementHost = new ElementHost
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(elementHost);
        }

        public void LoadSurface(IHybridSurface hybridSurface, object viewModel = null)
        {
            surface?.Dispose();
            surface = hybridSurface ?? throw new ArgumentNullException(nameof(hybridSurface));
            // The view is attached before Bind runs, so binding reaches a view that is already in
            // the host.
            elementHost.Child = surface.CreateView();
            surface.Bind(viewModel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                surface?.Dispose();
                elementHost?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
