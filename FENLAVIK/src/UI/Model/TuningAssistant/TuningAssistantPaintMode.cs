/*
 * Two small tuning assistant enums: select or brush painting, and actual AFR or lambda
 * measurement.
 */
namespace FENLAVIK.UI.Model.TuningAssistant {
    public enum TuningAssistantPaintMode {
        Select,
        Brush
    }

    public enum TuningMeasurementMode {
        ActualAfr,
        Lambda
    }
}
