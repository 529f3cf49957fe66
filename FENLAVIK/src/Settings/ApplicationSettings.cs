/*
 * Exposes one shared instance, created during type initialization; the private constructor runs
 * Load, so no other instance can be created from outside.
 */
using System.Runtime.Serialization.Json;

namespace FENLAVIK.Settings
{
    /// <summary>
    /// Singleton holder for the application settings.
    /// </summary>
    public class ApplicationSettings
    {
        // instance
        public static ApplicationSettings INSTANCE { get;  } = new ApplicationSettings();

        private ApplicationSettings()
        {
            this.Load();
        }

        public void Load()
        {
        }

        public void Save()
        {
        }
        
    }
}
