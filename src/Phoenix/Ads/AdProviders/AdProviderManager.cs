/*
 * Collects the AdProvider components under AdProvidersRoot, indexes them by tag and initializes
 * them one after another. Initialize is a coroutine: it builds the list and tag dictionary
 * synchronously and sorts by initialization priority. It then waits for each provider in turn
 * until that provider raises OnInitialized or its InitializationTimeout elapses. GetProvider is
 * the tag lookup AdManager uses when it parses placements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Phoenix.Ads.AdProviders;
using UnityEngine;

namespace Phoenix.Ads.AdProviders
{

    public class AdProviderManager : MonoBehaviour
    {

        public List<AdProvider> AdProviders { get; private set; }

        public Transform AdProvidersRoot;

        private Dictionary<string, AdProvider> adProvidersByTag;

        public IEnumerator Initialize()
        {
            LoadAdProviders();
            yield return StartCoroutine(InitializeAdProviders());
        }

        private void LoadAdProviders()
        {
            adProvidersByTag = new Dictionary<string, AdProvider>();
            AdProviders = new List<AdProvider>();

            if (AdProvidersRoot != null)
            {
                AdProvider[] adProviders = AdProvidersRoot.GetComponentsInChildren<AdProvider>();
                AdProviders.AddRange(adProviders);
            }

            // For a duplicate tag the first provider found keeps the tag; the later one is only
            // logged, yet it stays in AdProviders and is still initialized.
            for (int i = 0; i < AdProviders.Count; i++)
            {
                AdProvider adProvider = AdProviders[i];
                string tag = adProvider.GetTag();
                if (adProvidersByTag.ContainsKey(tag))
                {
                    AdProvider existingProvider = adProvidersByTag[tag];
                    Debug.Log("Provider \"" + adProvider.name + "\" has a tag (" + tag + ") that is already in use by " + (existingProvider != null ? existingProvider.name : "null") + ". Ignoring.");
                }
                else
                {
                    adProvidersByTag[tag] = adProvider;
                }
            }

            SortAdProvidersByPriority();
        }

        private void SortAdProvidersByPriority()
        {
            // Sorts ascending by the priority's CompareTo; List.Sort is not stable, so providers
            // with equal priority may not keep their hierarchy order.
            AdProviders.Sort(delegate (AdProvider x, AdProvider y)
            {
                return x.GetInitializationPriority().CompareTo(y.GetInitializationPriority());
            });
        }

        private IEnumerator InitializeAdProviders()
        {
            // Providers are initialized strictly in sequence, so a slow one delays all later ones
            // by up to its timeout.
            for (int i = 0; i < AdProviders.Count; i++)
            {
                yield return StartCoroutine(InitializeAdProvider(AdProviders[i]));
            }
        }

        private IEnumerator InitializeAdProvider(AdProvider adProvider)
        {
            float totalTime = 0;
            bool isInitializing = true;

            // Only logs the result and ends the wait loop; the provider itself stores the result
            // in Initialized and InitializationResult.
            Action<InitializationResult> initDel = delegate (InitializationResult result)
            {
                string message = null;

                if(result.WasSuccessful)
                {
                    message = "AdProvider \"" + adProvider.GetTag() + "\" initialized successfully.";
                }
                else
                {
                    message = "AdProvider \"" + adProvider.GetTag() + "\" initialization failed.";
                }

                if (result.HasMessage)
                {
                    message += " Message: " + result.Message;
                }

                if (result.WasSuccessful)
                {
                    Debug.Log(message);
                }
                else
                {
                    Debug.LogWarning(message);
                }

                isInitializing = false;
            };

            adProvider.OnInitialized += initDel;
            // A provider that fires OnInitialized inside Initialize, as GetMoreGamesAdProvider
            // does, clears isInitializing before the loop starts, so no wait happens.
            adProvider.Initialize();
            // Read after Initialize, which applies the provider's timeout setting.
            float timeout = adProvider.InitializationTimeout;
            while (isInitializing)
            {
                // Time is added after waiting, so with a 10 s timeout the loop yields 20 times, 10 s.
                if (totalTime >= timeout)
                {
                    Debug.LogWarning("AdProvider \"" + adProvider.name + "\" with tag \"" + adProvider.GetTag() + "\" timed out whilst initializing (timeout = " + timeout + " seconds).");
                    break;
                }
                yield return new WaitForSeconds(0.5f);
                totalTime += 0.5f;
            }
            // Unsubscribing keeps a result that arrives after a timeout from being logged here.
            adProvider.OnInitialized -= initDel;
        }
        /// <summary>
        /// Returns null for an unknown tag; requires Initialize to have built the dictionary.
        /// </summary>
        public AdProvider GetProvider(string providerTag)
        {
            AdProvider provider;
            if(adProvidersByTag.TryGetValue(providerTag, out provider))
            {
                return provider;
            }

            return null;
        }

    }
}
