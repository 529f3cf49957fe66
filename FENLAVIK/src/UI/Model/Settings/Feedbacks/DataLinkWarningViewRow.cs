namespace FENLAVIK.UI.Model.Settings.Feedbacks {
    /// <summary>
    /// One editable row of the warnings page. Thresholds stay text so the page can hold what the
    /// user typed until the controller checks it.
    /// </summary>
    public class DataLinkWarningViewRow {
        public ushort DataId { get; set; }
        public bool Enabled { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public string Category { get; set; }
        public string MinWarning { get; set; }
        public string MaxWarning { get; set; }
        public string Status { get; set; }
    }
}
