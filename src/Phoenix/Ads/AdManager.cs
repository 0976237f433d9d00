/*
 * Registers ad placements parsed from settings and resolves which provider serves each one.
 * Initialize is a coroutine that first waits for AdProviderManager.Initialize, then reads settings
 * "pf-ad-0", "pf-ad-1" and so on, turning each into a placement keyed by ID. Lookups go through
 * the ID dictionary, so Initialize must run before GetAdPlacement.
 */
using System.Collections;
using System.Collections.Generic;
using Phoenix.Ads.AdProviders;
using UnityEngine;

namespace Phoenix.Ads
{

    public class AdManager : MonoBehaviour
    {

        public const string settingKeyAdPlacement = "pf-ad";

        public List<AdPlacement> AdPlacements { get; private set; }

        private Dictionary<string, AdPlacement> adPlacementsByID;

        public AdProviderManager AdProviderManager;

        public IEnumerator Initialize()
        {
            adPlacementsByID = new Dictionary<string, AdPlacement>();

            AdPlacements = new List<AdPlacement>();
            // Placements are loaded only after the provider coroutine ends, because parsing
            // resolves provider tags through the AdProviderManager.
            yield return StartCoroutine(AdProviderManager.Initialize());
            LoadAdPlacements();
        }

        /// <summary>
        /// Parses "id=providerTag,...": "menu=fuse,x" gives ID "menu" and provider "fuse", and
        /// everything after the first comma is ignored. A split limit of 2 keeps later '=' signs in
        /// the argument. An unknown provider tag drops the placement without a warning.
        /// </summary>
        public void AddAdPlacement(string placementSyntax)
        {
            string[] split = placementSyntax.Split(new char[] { '=' }, 2);
            if (split.Length == 1)
            {
                Debug.LogWarning("Invalid placement syntax: \"" + placementSyntax + "\". Ignoring placement.");
                return;
            }

            string id = split[0];
            string placementArg = split[1];
            string[] placementComponents = placementArg.Split(',');
            string providerId = placementComponents[0];
            AdProvider adProvider = GetAdProviderByTag(providerId);
            if (adProvider != null)
            {
                AdPlacement adPlacement = new AdPlacement()
                {
                    ID = id,
                    AdProviders = new List<AdProvider>()
                    {
                        adProvider
                    }
                };
                AddAdPlacement(adPlacement);
            }
        }

        /// <summary>
        /// A repeated ID replaces the earlier placement, so the later setting wins.
        /// </summary>
        public void AddAdPlacement(AdPlacement adPlacement)
        {
            adPlacementsByID[adPlacement.ID] = adPlacement;
        }

        private void LoadAdPlacements()
        {
            PhoenixCore core = PhoenixCore.Instance;
            SettingsDatabase settings = core.Settings;

            string setting;
            int adPlacementsLoaded = 0;
            // Reading stops at the first missing index, so pf-ad-0 and pf-ad-2 without pf-ad-1
            // load only pf-ad-0.
            while (settings.TryGetSetting(settingKeyAdPlacement + "-" + adPlacementsLoaded, out setting))
            {
                AddAdPlacement(setting);
                adPlacementsLoaded++;
            }
        }

        public AdPlacement GetAdPlacement(string placementID)
        {
            AdPlacement adPlacement;
            if (adPlacementsByID.TryGetValue(placementID, out adPlacement))
            {
                return adPlacement;
            }

            return null;
        }

        public AdProvider GetAdProviderByTag(string adProviderTag)
        {
            return AdProviderManager.GetProvider(adProviderTag);
        }

        /// <summary>
        /// Only the first provider counts, and it is returned only after FireInitializedEvent has
        /// marked it initialized with Successful or SuccessfulWithErrors.
        /// </summary>
        public AdProvider GetAdProviderByPlacement(AdPlacement adPlacement)
        {
            if (adPlacement.AdProviders.Count == 0)
            {
                return null;
            }

            AdProvider adProvider = adPlacement.AdProviders[0];
            if (adProvider.Initialized)
            {
                if (adProvider.InitializationResult.WasSuccessful)
                {
                    return adProvider;
                }
            }

            return null;
        }

    }
}
