using System;
using UnityEngine;

namespace Phoenix
{
    /// <summary>
    /// File table for offline settings.
    /// </summary>
    [Serializable]
    public class OfflineSettingsFiletable
    {
        /// <summary>
        /// The offline android google setting.
        /// </summary>
        public TextAsset AndroidGoogleSettings;

        /// <summary>
        /// The ios setting.
        /// </summary>
        public TextAsset IosSettings;

        /// <summary>
        /// The wp8 setting.
        /// </summary>
        public TextAsset WP8Settings;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <returns>The settings.</returns>
        public TextAsset GetSettings() {
            // Always returns the Android Google asset, whatever the platform. The iOS and WP8
            // assets are never returned here.
            return AndroidGoogleSettings;
        }
    }
}
