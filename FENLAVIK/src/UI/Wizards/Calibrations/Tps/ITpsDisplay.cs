/*
 * Display contract with two parallel member sets, raw Tps and Tps, each holding label text for the
 * name, value, minimum and maximum plus integer progress bounds and position.
 */
namespace FENLAVIK.UI.Wizards.Calibrations.Tps {
    public interface ITpsDisplay {
        string TpsRawLabel { get; set; }
        string TpsRawValueLabel { get; set; }
        string TpsRawMinLabel { get; set; }
        string TpsRawMaxLabel { get; set; }
        int TpsRawProgressMin { get; set; }
        int TpsRawProgressMax { get; set; }
        int TpsRawProgress { get; set; }
        string TpsLabel { get; set; }
        string TpsValueLabel { get; set; }
        string TpsMinLabel { get; set; }
        string TpsMaxLabel { get; set; }
        int TpsProgressMin { get; set; }
        int TpsProgressMax { get; set; }
        int TpsProgress { get; set; }
    }
}
