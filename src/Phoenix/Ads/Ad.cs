/*
 * Shows or caches one ad placement, chosen by ID, either on Start or when its public methods are
 * called. Each call looks the placement up in the AdManager of PhoenixCore.Instance, resolves the
 * provider that serves it, and hands the placement to that provider. Nothing happens when the core
 * instance is absent, and problems are only logged.
 */
using Phoenix.Ads.AdProviders;
using UnityEngine;

namespace Phoenix.Ads
{

    public class Ad : MonoBehaviour
    {

        public string PlacementID;

        public AdType AdType;

        public AdShowMode AdShowMode;

        public bool CacheOnStart;

        /// <summary>
        /// OnStart mode takes precedence over CacheOnStart, so a placement shown on start is not
        /// also cached here; AdProvider.ShowAd caches an uncached ad itself before showing it.
        /// </summary>
        private void Start()
        {
            if (AdShowMode == AdShowMode.OnStart)
            {
                Show();
            }
            else if (CacheOnStart)
            {
                Cache();
            }
        }

        public void Show()
        {
            if (PhoenixCore.Instance == null)
            {
                return;
            }


            AdProvider adProvider = GetCurrentAdProvider();
            AdPlacement adPlacement = GetAdPlacement();

            if (adProvider != null && adPlacement != null)
            {
                Debug.Log("Showing ad \"" + PlacementID + "\" using AdProvider \"" + adProvider.GetTag() + "\".");
                // The provider either shows at once or caches first and shows when the cache
                // completes.
                adProvider.ShowAd(adPlacement);
            }
            else
            {
                if (adProvider == null)
                {
                    Debug.LogWarning("Couldn't show AdPlacement \"" + PlacementID + "\" because no associated AdProvider could be found.");
                }
                else if (adPlacement == null)
                {
                    Debug.LogWarning("Couldn't show AdPlacement \"" + PlacementID + "\" because it is unknown.");
                }
            }
        }

        public void Cache()
        {
            if (PhoenixCore.Instance == null)
            {
                return;
            }

            AdProvider adProvider = GetCurrentAdProvider();
            AdPlacement adPlacement = GetAdPlacement();

            // An already cached placement is skipped, and because provider and placement are then
            // both present, the else branch logs nothing for it.
            if (adProvider != null && adPlacement != null && !adProvider.IsAdCached(adPlacement))
            {
                Debug.Log("Caching ad \"" + PlacementID + "\" using AdProvider \"" + adProvider.GetTag() + "\".");
                adProvider.CacheAd(adPlacement);
            }
            else
            {
                if (adProvider == null)
                {
                    Debug.LogWarning("Couldn't cache AdPlacement \"" + PlacementID + "\" because no associated AdProvider could be found.");
                }
                else if (adPlacement == null)
                {
                    Debug.LogWarning("Couldn't cache AdPlacement \"" + PlacementID + "\" because the AdPlacement is unknown.");
                }
            }
        }

        /// <summary>
        /// Null when the core is absent or no placement is registered under PlacementID.
        /// </summary>
        private AdPlacement GetAdPlacement()
        {
            PhoenixCore core = PhoenixCore.Instance;
            if (core == null)
            {
                return null;
            }

            AdManager adManager = core.AdManager;
            return adManager.GetAdPlacement(PlacementID);
        }

        /// <summary>
        /// Resolves the placement itself, so it also returns null when the core or the placement is
        /// missing.
        /// </summary>
        public AdProvider GetCurrentAdProvider()
        {
            PhoenixCore core = PhoenixCore.Instance;
            if (core == null)
            {
                return null;
            }

            AdPlacement adPlacement = GetAdPlacement();
            if (adPlacement == null)
            {
                return null;
            }

            AdManager adManager = core.AdManager;
            return adManager.GetAdProviderByPlacement(adPlacement);
        }

    }

}
