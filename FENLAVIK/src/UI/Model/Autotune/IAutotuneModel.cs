using FENLAVIK.Util.ComponentModel;
using System;

namespace FENLAVIK.UI.Model.Autotune
{
    /// <summary>
    /// Autotune of the fuelling table: started or not, which tables it targets, and its live
    /// feedback (the cell it is working on and the correction it applies).
    /// </summary>
    public interface IAutotuneModel : INotifyPropertyValueChanged
    {
        bool Started { get; }

        void Start();

        void Stop();

        bool IsAutotuneTarget(ushort tableId);

        event EventHandler<AutotuneFeedbackEventArgs> FeedbackChanged;

        /// <summary>
        /// Column (x), row (y) and new value of a corrected cell.
        /// </summary>
        event EventHandler<Tuple<int, int, float>> ValueChanged;
    }
}
