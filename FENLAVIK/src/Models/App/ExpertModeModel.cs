using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;

namespace FENLAVIK.Models.App
{
    /// <summary>
    /// One shared instance. The flags change only through Apply, because both setters are private.
    /// </summary>
    public class ExpertModeModel : BindableBase
    {
        private static ILogger Logger = LogRepository.Instance[LogHelper.Core];
        private static readonly ExpertModeModel instance = new ExpertModeModel();

        private bool fwUpdateIgnoreCheck;
        private bool loadCalibrationIgnore;

        /// <summary>
        /// Bypass all checks and allow the user to load the FW file
        /// </summary>
        public bool FWUpdateIgnoreCheck
        {
            get { return fwUpdateIgnoreCheck; }
            private set { SetProperty(ref fwUpdateIgnoreCheck, value); }
        }

        /// <summary>
        /// Overall control over enabling the calibration loading feature
        /// </summary>
        public bool LoadCalibrationIgnore
        {
            get { return loadCalibrationIgnore; }
            private set { SetProperty(ref loadCalibrationIgnore, value); }
        }

        public static ExpertModeModel GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private ExpertModeModel()
        {
            // Both flags start off and the starting state is logged once.
            Apply(false, false);
        }

        /// <summary>
        /// Update with new config
        /// </summary>
        public void Apply(bool FWUpdIgnoreCheck, bool LoadCalibIgnoreCheck)
        {
            FWUpdateIgnoreCheck = FWUpdIgnoreCheck;
            LoadCalibrationIgnore = LoadCalibIgnoreCheck;
            Logger.LogInfo("{0}:{1}:Expert mode. Overall: FWUpdIgnoreCheck[{2}] LoadCalibIgnoreCheck[{3}]", LogHelper.TagSource, LogHelper.TagMethod, FWUpdIgnoreCheck, LoadCalibIgnoreCheck);
        }
    }
}
