namespace FENLAVIK.UI.Model.Settings.Feedbacks {
    /// <summary>
    /// The user's warning thresholds for one data link. A value below MinWarning or above
    /// MaxWarning raises a warning while the setting is enabled.
    /// </summary>
    public class DataLinkWarningSetting {
        public ushort DataId { get; }
        public bool Enabled { get; }
        public float? MinWarning { get; }
        public float? MaxWarning { get; }
        public string Name { get; }
        public string Unit { get; }
        public string Category { get; }

        public bool HasThreshold => MinWarning.HasValue || MaxWarning.HasValue;

        public DataLinkWarningSetting(ushort dataId, bool enabled, float? min, float? max, string name, string unit, string category) {
            DataId = dataId;
            Enabled = enabled;
            MinWarning = min;
            MaxWarning = max;
            Name = name;
            Unit = unit;
            Category = category;
        }

        public DataLinkWarningSetting WithEnabled(bool enabled) {
            return new DataLinkWarningSetting(DataId, enabled, MinWarning, MaxWarning, Name, Unit, Category);
        }
    }
}
