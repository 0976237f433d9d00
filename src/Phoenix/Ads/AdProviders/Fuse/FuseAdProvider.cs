/*
 * Adapts the Fuse SDK to the AdProvider pattern, mapping each placement to a Fuse zone ID read
 * from settings. Initialize configures the SDK object from settings, subscribes to the SDK's
 * static session and configuration events, and starts a session unless the object starts
 * automatically. Success is reported only after the session starts and the game configuration
 * arrives or a retrieval timeout passes. The received configuration is merged into the shared
 * settings, and a login error disables the component and reports failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FuseMisc;
using UnityEngine;

namespace Phoenix.Ads.AdProviders.Fuse
{

    public class FuseAdProvider : AdProvider
    {

        public static string Tag = "fuse";

        private const string 
            settingKeyAppID = "pf-fuse-appid",
            settingKeyInitTimeout = "pf-fuse-init-timeout",
            settingKeyZoneID = "pf-fuse-zoneid";

        public const string DefaultZoneID = "";

        /// <summary>
        /// Set by the configuration callback and polled by WaitForGameConfiguration; it stays true
        /// once set.
        /// </summary>
        private bool initialGameConfigurationReceived;

        /// <summary>
        /// Seconds WaitForGameConfiguration waits; LoadSettings lowers it when it is not below
        /// InitializationTimeout.
        /// </summary>
        private float gameConfigurationRetrievalTimeout = 5;

        public FuseSDK FuseSDKObject;

        public override void Initialize()
        {
            // The shared cache-timeout subscriptions are made before the disabled check, so they
            // exist even when this provider fails.
            base.Initialize();

            // A disabled component reports failure at once, which ends AdProviderManager's wait
            // without a timeout.
            if (!enabled)
            {
                InitializationResult failedResult = new InitializationResult(InitializationResultType.Failed, "Platform not supported.");
                FireInitializedEvent(failedResult);
                return;
            }

            LoadSettings();
            if (FuseSDKObject == null)
            {
                FireInitializedEvent(InitializationResult.Failed);
                return;
            }
            // These handlers carry initialization forward; FireInitializedEvent for success or
            // login failure is called from them, not from this method.
            FuseSDK.SessionStartReceived += FuseOnSessionStartReceived;
            FuseSDK.SessionLoginError += FuseSessionLoginError;
            FuseSDK.GameConfigurationReceived += FuseGameConfigurationReceived;
            FuseSDKObject.gameObject.SetActive(true);

            if (!FuseSDKObject.StartAutomatically)
            {
                FuseSDK.StartSession();
            }
        }

        public override string GetTag()
        {
            return Tag;
        }

        public override InitializationPriority GetInitializationPriority()
        {
            return InitializationPriority.High;
        }

        /// <summary>
        /// The same app ID is set for Android and iOS. The comparison below reads
        /// InitializationTimeout after subscribing, so it sees any value the subscription has
        /// already applied, otherwise the 10 s default.
        /// </summary>
        private void LoadSettings()
        {
            if(FuseSDKObject == null)
            {
                Debug.LogWarning("Couldn't configure FuseSDK because its GameObject has not been linked in the FuseIntegration object.");
                return;
            }
            PhoenixCore core = PhoenixCore.Instance;
            SettingsDatabase settings = core.Settings;

            string appID;
            if (settings.TryGetSetting(settingKeyAppID, out appID))
            {
                FuseSDKObject.AndroidAppID = appID;
                FuseSDKObject.iOSAppID = appID;
            }
            else
            {
                Debug.LogWarning("Couldn't insert Fuse app ID into FuseSDK because the app ID setting (" + settingKeyAppID + ") could not be found.");
            }

            settings.Subscribe(settingKeyInitTimeout, delegate (float newVal) {
                InitializationTimeout = newVal;
            });

            // Applies only when retrieval is not shorter than initialization; with the defaults of
            // 5 and 10 nothing changes.
            if (gameConfigurationRetrievalTimeout >= InitializationTimeout)
            {
                // For example, with a retrieval timeout of 5 and an init timeout of 4, the value
                // becomes clamp(4, 1, 3) = 3, so this wait ends before the init timeout.
                float clampedTimeout = Mathf.Clamp(gameConfigurationRetrievalTimeout - 1f, 1f, InitializationTimeout - 1f);
                Debug.LogWarning("The game configuration retrieval timeout is longer than the Fuse initialization timeout. Changing the game configuration retrieval timeout from " + gameConfigurationRetrievalTimeout + " to " + clampedTimeout + ".");
                gameConfigurationRetrievalTimeout = clampedTimeout;
            }
        }

        /// <summary>
        /// The key is "pf-fuse-zoneid-" plus the placement ID, so placement "menu" reads
        /// "pf-fuse-zoneid-menu". A missing setting yields an empty zone ID, which the SDK calls
        /// then receive.
        /// </summary>
        public string GetZoneID(AdPlacement adPlacement)
        {
            PhoenixCore core = PhoenixCore.Instance;
            SettingsDatabase settings = core.Settings;

            string key = settingKeyZoneID + "-" + adPlacement.ID;

            string zoneID;
            if (settings.TryGetSetting(key, out zoneID))
            {
                return zoneID;
            }

            return string.Empty;
        }

        /// <summary>
        /// Polls every 0.5 s, so with the 5 s default it checks 10 times. If the configuration
        /// arrived before the session started, the loop is skipped and Successful fires at once; a
        /// timeout still counts as success, with errors.
        /// </summary>
        private IEnumerator WaitForGameConfiguration()
        {
            float currentTime = 0;
            while (!initialGameConfigurationReceived)
            {
                yield return new WaitForSeconds(.5f);
                currentTime += .5f;
                if (currentTime >= gameConfigurationRetrievalTimeout)
                {
                    InitializationResult result = new InitializationResult(InitializationResultType.SuccessfulWithErrors, "Game configuration could not be loaded.");
                    FireInitializedEvent(result);
                    yield break;
                }
            }

            FireInitializedEvent(new InitializationResult(InitializationResultType.Successful));
        }

        protected override bool SDK_CanShowAd(AdPlacement adPlacement)
        {
            string zoneID = GetZoneID(adPlacement);
            // An empty zone ID reports the ad as showable without asking the SDK.
            if(zoneID.Equals(string.Empty))
            {
                return true;
            }
            return FuseSDK.IsAdAvailableForZoneID(zoneID);
        }

        protected override void SDK_ShowAd(AdPlacement adPlacement)
        {
            string zoneID = GetZoneID(adPlacement);
            Debug.Log("Showing Fuse ad with zone ID \"" + zoneID + "\".");
            FuseSDK.ShowAdForZoneID(zoneID);
        }

        protected override bool SDK_IsAdCached(AdPlacement adPlacement)
        {
            return FuseSDK.IsAdAvailableForZoneID(GetZoneID(adPlacement));
        }

        protected override void SDK_CacheAd(AdPlacement adPlacement)
        {
            FuseSDK.PreloadAdForZoneID(GetZoneID(adPlacement));
        }

        private void FuseOnSessionStartReceived()
        {
            Debug.Log("Fuse session successfully started.");
            StartCoroutine(WaitForGameConfiguration());
        }

        /// <summary>
        /// Disabling the component makes a later Initialize fail at once through the enabled check.
        /// </summary>
        private void FuseSessionLoginError(FuseError fuseError)
        {
            Debug.LogWarning("Fuse login error: " + fuseError);
            enabled = false;
            FireInitializedEvent(new InitializationResult(InitializationResultType.Failed, "Fuse error: " + fuseError));
        }

        private void FuseGameConfigurationReceived()
        {
            // The flag is set before the core check, so the wait ends even when there is no core
            // to store the configuration in.
            initialGameConfigurationReceived = true;
            PhoenixCore core = PhoenixCore.Instance;
            if(core == null)
            {
                return;
            }
            SettingsDatabase settings = core.Settings;
            Dictionary<string, string> gameConfig = FuseSDK.GetGameConfiguration();
            settings.AddSettings(gameConfig);
        }

    }
}
