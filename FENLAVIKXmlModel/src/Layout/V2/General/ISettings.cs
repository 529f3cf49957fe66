/*
 * The contract for layout settings that keep at most one value warning per ushort id.
 * WarningChanged reports the id together with the new warning, or null when the warning is
 * removed. ICloneable lets a layout copy its settings.
 */
using FENLAVIK.Xml.Model.Layout.V2.General.Warnings;
using System;

namespace FENLAVIK.Xml.Model.Layout.V2.General
{
    public interface ISettings : ICloneable
    {
        event EventHandler<Tuple<ushort, IValueWarning>> WarningChanged;
        IValueWarning GetWarning(ushort id);
        IValueWarning ChangeWarning(ushort id, float? minWarning, float? maxWarning);
    }
}
