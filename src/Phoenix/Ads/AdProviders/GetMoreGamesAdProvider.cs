/*
 * Treats an external link from the setting "pf-gmg-link" as an ad that is always available, and
 * showing it opens the URL with Application.OpenURL. Initialization finishes synchronously with
 * success. Because SDK_IsAdCached always returns true, ShowAd goes straight to SDK_ShowAd without
 * caching.
 */
using UnityEngine;

namespace Phoenix.Ads.AdProviders
{
    public class GetMoreGamesAdProvider : AdProvider
    {

        public const string Tag = "gmg";

        private const string settingsKeyUrl = "pf-gmg-link";

        public string url = string.Empty;

        public override void Initialize()
        {
            base.Initialize();
            LoadSettings();
            FireInitializedEvent(InitializationResult.Successful);
        }

        private void LoadSettings()
        {
            PhoenixCore core = PhoenixCore.Instance;
            SettingsDatabase settings = core.Settings;
            settings.Subscribe(settingsKeyUrl, delegate (string newUrl)
            {
                url = newUrl;
            });
            Debug.Log("GetMoreGames url: " + url);
        }

        public override string GetTag()
        {
            return Tag;
        }

        public override InitializationPriority GetInitializationPriority()
        {
            return InitializationPriority.Low;
        }

        /// <summary>
        /// A null or empty URL means nothing can be shown; SDK_ShowAd checks this itself because
        /// the base ShowAd does not.
        /// </summary>
        protected override bool SDK_CanShowAd(AdPlacement adPlacement)
        {
            return url != null && url.Length > 0;
        }

        protected override void SDK_ShowAd(AdPlacement adPlacement)
        {
            if (!SDK_CanShowAd(adPlacement))
            {
                return;
            }
            Application.OpenURL(url);
        }

        /// <summary>
        /// Nothing is fetched; the cached event fires at once.
        /// </summary>
        protected override void SDK_CacheAd(AdPlacement adPlacement)
        {
            FireCachedEvent(adPlacement);
        }

        protected override bool SDK_IsAdCached(AdPlacement adPlacement)
        {
            return true;
        }

    }
}
