/*
 * A read-only view of one warning: an id plus optional minimum and maximum limits.
 */
using System;

namespace FENLAVIK.Xml.Model.Layout.V2.General.Warnings
{
    public interface IValueWarning : ICloneable
    {
        ushort Id { get; }
        float? MinWarning { get; }
        float? MaxWarning { get; }
    }
}
