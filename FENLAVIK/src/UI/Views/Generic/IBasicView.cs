using System;

namespace FENLAVIK.UI.Views.Generic
{
    /// <summary>
    /// Most-basic view object.
    /// </summary>
    public interface IBasicView
    {
        /// <summary>Triggered when the view is made visible</summary>
        event EventHandler Load;

        /// <summary>Triggered when the view is closed</summary>
        event EventHandler Disposed;
    }
}
