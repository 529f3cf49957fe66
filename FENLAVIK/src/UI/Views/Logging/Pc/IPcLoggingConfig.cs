/*
 * Snapshot of a PC logging setup: product, model, version, output folder, frequency, delimiter and
 * channels, where each channel carries a 16-bit id and a selection flag.
 */
using Svg;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Logging.Pc
{
    public interface IPcLoggingChannel
    {
        bool IsSelected { get; set; }
        UInt16 Id { get; }
    }

    public interface IPcLoggingConfig
    {
        string ProductName { get; }
        string ModelName { get; }
        string Version { get; }
        string Folder { get; }
        int Frequency { get; }
        string Delimiter { get; }
        List<IPcLoggingChannel> Channels { get; }
    }
}
