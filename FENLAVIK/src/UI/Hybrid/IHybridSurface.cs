/*
 * Disposable surface that creates a WPF FrameworkElement view and binds a view model object.
 */
using System;
using System.Windows;

namespace FENLAVIK.UI.Hybrid
{
    public interface IHybridSurface : IDisposable
    {
        FrameworkElement CreateView();
        void Bind(object viewModel);
    }
}
