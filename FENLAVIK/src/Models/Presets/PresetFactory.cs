/*
 * Single entry point for presets. Each overload forwards to XmlPresetFactory or
 * DataModelPresetFactory, chosen by argument type. XML model types convert to domain presets,
 * domain presets convert back to XML types, and the source overloads build a whole collection from
 * an XML file or from device models.
 */
using FENLAVIK.IO;

namespace FENLAVIK.Models.Presets
{
    /// <summary>
    /// One-stop shop for constructing preset types and data models.
    /// </summary>
    public class PresetFactory
    {
        public static IPresets Create(ISource source) => XmlPresetFactory.Create(source);
        public static ITablePreset Create(Xml.Model.Data.Presets.TablePreset tablePreset) => XmlPresetFactory.Create(tablePreset);
        public static IDriverPreset Create(Xml.Model.Data.Presets.DriverPreset driverPreset) => XmlPresetFactory.Create(driverPreset);
        public static Xml.Model.Data.Presets.TablePreset Create(ITablePreset tablePreset) => XmlPresetFactory.Create(tablePreset);
        public static Xml.Model.Data.Presets.DriverPreset Create(IDriverPreset driverPreset) => XmlPresetFactory.Create(driverPreset);
        public static Xml.Model.Data.Presets.Presets Create(IPresets presets) => XmlPresetFactory.Create(presets);
        public static IPresets Create(ISource source, FENLAVIK.Models.Data.Table.TableModel[] tableModels, FENLAVIK.Models.Data.Driver.DriverModel[] driverModels) => DataModelPresetFactory.Create(source, tableModels, driverModels);
    }
}
