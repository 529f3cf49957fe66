using System;

namespace FENLAVIK.Models.Data
{
    /// <summary>
    /// While a Suppress scope is open on a thread, changes made on that thread are not recorded for
    /// undo (for example values loaded from the device). Scopes nest.
    /// </summary>
    public static class UndoCaptureScope
    {
        [ThreadStatic]
        private static int depth;

        public static bool IsSuppressed => depth > 0;

        public static IDisposable Suppress()
        {
            depth++;
            return new Scope();
        }

        private class Scope : IDisposable
        {
            private bool disposed;

            public void Dispose()
            {
                if (!disposed)
                {
                    disposed = true;
                    depth--;
                }
            }
        }
    }
}
