/*
 * Base class for ad networks that turns show and cache requests into SDK calls and tracks caching
 * itself. ShowAd shows a cached ad directly; otherwise it caches with auto-show. A cache request
 * starts a coroutine that polls SDK_IsAdCached once a second until it succeeds or AdCacheTimeout
 * seconds pass, then raises OnAdCached or OnAdCacheFailed. adsBeingCached lets concurrent requests
 * for one placement share a single poll. Subclasses report readiness through FireInitializedEvent,
 * which sets Initialized and InitializationResult for AdManager to read.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Phoenix.Ads.AdProviders
{

    public abstract class AdProvider : MonoBehaviour
    {

        /// <summary>
        /// Placements with a poll running; matched by reference, since AdPlacement does not
        /// override equality.
        /// </summary>
        protected HashSet<AdPlacement> adsBeingCached = new HashSet<AdPlacement>(); 

        /// <summary>
        /// Placements asked to show while a poll without auto-show was already running; that poll
        /// shows them once cached.
        /// </summary>
        private HashSet<AdPlacement> adsToShowAfterCache = new HashSet<AdPlacement>();

        public event Action<InitializationResult> OnInitialized;

        public event Action<AdPlacement> OnAdCached, OnAdCacheFailed;

        /// <summary>
        /// Seconds a cache poll may run before the cache counts as failed; also set from settings
        /// in LoadSettings.
        /// </summary>
        private float adCacheTimeout = 20;
        public float AdCacheTimeout
        {
            get { return adCacheTimeout; }
            set { adCacheTimeout = value; }
        }

        public bool Initialized { get; protected set; }
        public InitializationResult InitializationResult { get; protected set; }

        #region Settings
 
        /// <summary>
        /// Seconds AdProviderManager waits for this provider to initialize; subclasses may change
        /// it from settings in Initialize.
        /// </summary>
        private float initializationTimeout = 10;
        public float InitializationTimeout
        {
            get { return initializationTimeout; }
            protected set { initializationTimeout = value; }
        }

        protected string settingsKeyAdCacheTimeout = "pf-ad-cache-timeout",
                         settingsKeyAdCacheTimeoutSpecific = "pf-ad-cache-timeout-{0}";
        #endregion

        public virtual void Initialize()
        {
            LoadSettings();
        }

        /// <summary>
        /// Both subscriptions write AdCacheTimeout, so it holds the value from whichever callback
        /// ran last. For tag "fuse" the specific key is "pf-ad-cache-timeout-fuse". Without a core
        /// the 20 s default stays.
        /// </summary>
        private void LoadSettings()
        {
            PhoenixCore core = PhoenixCore.Instance;
            if (core == null)
            {
                return;
            }

            //Load default then specific
            SettingsDatabase settings = core.Settings;
            settings.Subscribe(settingsKeyAdCacheTimeout, delegate (float newValue)
            {
                AdCacheTimeout = newValue;
            });

            string timeoutKey = string.Format(settingsKeyAdCacheTimeoutSpecific, GetTag());
            settings.Subscribe(timeoutKey, delegate (float newValue)
            {
                AdCacheTimeout = newValue;
            });
        }

        public abstract string GetTag();

        public abstract InitializationPriority GetInitializationPriority();

        /// <summary>
        /// SDK_CanShowAd is not consulted here; an uncached ad is cached with auto-show, and if
        /// that cache times out nothing is shown.
        /// </summary>
        public virtual void ShowAd(AdPlacement adPlacement)
        {
            if (!SDK_IsAdCached(adPlacement))
            {
                CacheAd(adPlacement, true);
            }
            else
            {
                SDK_ShowAd(adPlacement);
            }
        }

        public virtual void CacheAd(AdPlacement adPlacement)
        {
            CacheAd(adPlacement, false);
        }

        /// <summary>
        /// A duplicate request returns before SDK_CacheAd, so the SDK is asked only once while a
        /// poll for the placement is running.
        /// </summary>
        public virtual void CacheAd(AdPlacement adPlacement, bool showAfterCache)
        {
            if (IsAdBeingCached(adPlacement))
            {
                if (showAfterCache)
                {
                    adsToShowAfterCache.Add(adPlacement);
                }
                Debug.Log("Ignoring CacheAd for AdPlacement \"" + adPlacement.ID + "\" because it's already being cached.");
                return;
            }
            SDK_CacheAd(adPlacement);
            ListenForCacheCompletion(adPlacement, showAfterCache);
        }

        public virtual bool IsAdBeingCached(AdPlacement adPlacement)
        {
            return adsBeingCached.Contains(adPlacement);
        }

        public bool IsAdCached(AdPlacement adPlacement)
        {
            return SDK_IsAdCached(adPlacement);
        }

        protected void ListenForCacheCompletion(AdPlacement adPlacement, bool autoShow)
        {
            adsBeingCached.Add(adPlacement);
            StartCoroutine(UpdateCacheListen(adPlacement, autoShow));
        }

        /// <summary>
        /// The first check comes after one second, so even an ad that is already cached reports
        /// after about 1 s. With the 20 s default, the 20th failed check makes currentTime 20,
        /// which is no longer below the timeout, and the cache fails after about 20 s.
        /// </summary>
        private IEnumerator UpdateCacheListen(AdPlacement adPlacement, bool autoShow)
        {
            float currentTime = 0;
            bool isCaching = true;
            while(isCaching)
            {
                yield return new WaitForSeconds(1);

                bool isDoneCaching = SDK_IsAdCached(adPlacement);

                if (isDoneCaching)
                {
                    isCaching = false;
                    adsBeingCached.Remove(adPlacement);
                    // The placement leaves adsBeingCached before OnCached, so an auto-show ShowAd
                    // can start a fresh cache if the ad is gone again. Remove also clears any
                    // queued show request and reports whether one existed.
                    OnCached(adPlacement, adsToShowAfterCache.Remove(adPlacement) || autoShow);
                }
                else
                {
                    currentTime++;
                    isCaching = currentTime < AdCacheTimeout;
                    if (!isCaching)
                    {
                        adsBeingCached.Remove(adPlacement);
                        // Queued show requests are dropped so a later poll for the same placement
                        // does not show them.
                        adsToShowAfterCache.Remove(adPlacement);
                        OnCacheFailed(adPlacement);
                    }
                }
            }
        }

        protected virtual void OnCached(AdPlacement adPlacement, bool autoShow)
        {
            Debug.Log("Ad cache done for AdPlacement \"" + adPlacement.ID + "\".");
            FireCachedEvent(adPlacement);
            if (autoShow)
            {
                ShowAd(adPlacement);
            }
        }

        protected virtual void OnCacheFailed(AdPlacement adPlacement)
        {
            Debug.LogWarning("Cache failed for AdPlacement \"" + adPlacement.ID + "\" using AdProvider \"" + GetTag() + "\".");
            FireCacheFailedEvent(adPlacement);
        }

        protected abstract bool SDK_CanShowAd(AdPlacement adPlacement);
        protected abstract void SDK_ShowAd(AdPlacement adPlacement);
        protected abstract void SDK_CacheAd(AdPlacement adPlacement);
        protected abstract bool SDK_IsAdCached(AdPlacement adPlacement);

        /// <summary>
        /// Initialized is set before handlers run, so a handler or a later GetAdProviderByPlacement
        /// call already sees the result.
        /// </summary>
        protected void FireInitializedEvent(InitializationResult result)
        {
            Initialized = true;
            this.InitializationResult = result;
            if (OnInitialized != null)
            {
                OnInitialized(result);
            }
        }

        protected void FireCachedEvent(AdPlacement adPlacement)
        {
            if(OnAdCached != null)
            {
                OnAdCached(adPlacement);
            }
        }

        protected void FireCacheFailedEvent(AdPlacement adPlacement)
        {
            if (OnAdCacheFailed != null)
            {
                OnAdCacheFailed(adPlacement);
            }
        }

    }

}
