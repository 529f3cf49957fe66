namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    public static class WarningCenterPreferences
    {
        public const string AutoOpenAll = "All";
        public const string AutoOpenWarning = "Warning";
        public const string AutoOpenAlarm = "Alarm";

        public static bool Enabled
        {
            get { return Properties.Settings.Default.WarningCenterEnabled; }
        }

        public static Model.Main.StatusStrip.WarningNotificationSeverity AutoOpenThreshold
        {
            get
            {
                switch (Properties.Settings.Default.WarningCenterAutoOpenSeverity)
                {
                    case AutoOpenAlarm:
                        return Model.Main.StatusStrip.WarningNotificationSeverity.Alarm;
                    case AutoOpenWarning:
                        return Model.Main.StatusStrip.WarningNotificationSeverity.Warning;
                    default:
                        return Model.Main.StatusStrip.WarningNotificationSeverity.Inactive;
                }
            }
        }

        public static bool ShouldAutoOpen(Model.Main.StatusStrip.WarningNotificationSeverity severity)
        {
            return Enabled && severity >= AutoOpenThreshold;
        }
    }
}
