/*
 * Settings view for PC logging. The presenter pushes the delimiters, folder, frequency limits and
 * channels, and the view returns a full config when something changes.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Views.Logging.Pc
{
    public enum Delimiters
    {
        /// <summary>
        /// Each value is the ASCII code of the named character, so casting a member to char yields
        /// the separator.
        /// </summary>
        Comma = 0x2C,
        Semicolon = 0x3B,
        Tab = 0x9
    }

    public interface IPcLoggingConfigView
    {
        event EventHandler Disposed;
        event EventHandler<IPcLoggingConfig> ConfigurationChanged;

        void SetDelimiters(Delimiters[] delimiters);

        void SetDelimiter(Delimiters delimiter);

        void SetFolder(string folder);
        
        void SetMaxFrequency(int maxFrequency);

        void SetMinFrequency(int minFrequency);

        void SetFrequency(int frequency);

        void SetChannels(List<IPcLoggingChannel> channels);

    }
}
