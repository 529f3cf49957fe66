using System;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.DataLink.Feedbacks;
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// One warning label of the status strip: its texts, the data link it watches and its current
    /// feedback. Dispose detaches it from the application model.
    /// </summary>
    public interface IDataLinkFeedbackModel : INotifyPropertyValueChanged, IDisposable
    {
        DataLinkModel DataLinkModel { get; }

        bool DeviceConnected { get; }

        /// <summary>
        /// Its Settings.Delay is how long, in seconds, a cleared warning keeps its colour.
        /// </summary>
        IFeedbacksSettingsModel Settings { get; }

        string Text { get; }

        string ToolTip { get; }

        Feedback GetFeedback();

        void AcknowledgeFeedback();
    }
}
