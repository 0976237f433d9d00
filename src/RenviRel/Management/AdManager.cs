/*
 * Owns one manually shown interstitial Ad component for the "game_over" placement. On each load of
 * GameScene or MainMenu it shows an ad if IsAdPending is set and otherwise caches one. The first
 * load in a run is always treated as pending. Static fields keep the flags and the game-over count
 * across scene loads.
 */
using AwesomeEngine.Audio;
using AwesomeEngine.Core.Managers;
using Phoenix.Ads;
using UnityEngine;

namespace RenviRel.Management
{
	public class AdManager : Manager<AdManager>
	{
		const int gameOverAdInterval = 4;

		static bool mainMenuAdShown;
		static int gameOverCount;
		static bool isInitialized;
		private bool isInterstitialPending;

		static bool _firstTime = true;

		public string GameScene;

		public bool AdsEnabled { get; set; }
		public static bool IsAdPending { get; set; }

		private Phoenix.Ads.Ad _ad;


		protected override void AwakeManager()
		{
			AdsEnabled = true;
			Debug.Log("Ads " + (AdsEnabled ? "enabled" : "disabled") + ".");

			_ad = gameObject.AddComponent<Phoenix.Ads.Ad>();
			_ad.AdShowMode = AdShowMode.Manual;
			_ad.AdType = AdType.Interstitial;
			_ad.PlacementID = "game_over";

			Debug.Log("ADDED Ad Cmp");

		}

		void OnLevelWasLoaded (int level)
		{
			var levelName = Application.loadedLevelName;

			// _firstTime is static, so only the first level load of the run forces a pending ad.
			if (_firstTime)
			{
				_firstTime = false;
				IsAdPending = true;
			}

			// Check level.
			if (levelName.Equals(GameScene) || levelName.Equals("MainMenu"))
			{
				// Show ad?
				if (IsAdPending)
				{
					IsAdPending = false;
					ShowInterstital();
				}
				// Cache ad.
				else
				{
					CacheInterstitial();
				}
			}
		}

		void CacheInterstitial ()
		{
			if (!AdsEnabled)
				return;

			Debug.Log("Caching ad...");

			_ad.Cache();
		}

		public void ShowMainMenuAd ()
		{
			// mainMenuAdShown is static, so this shows at most once per run.
			if (mainMenuAdShown)
				return;

			ShowInterstital();
			mainMenuAdShown = true;

			Debug.Log("Showing main menu ad...");
		}

		public void ShowInterstital ()
		{
			if (!AdsEnabled)
				return;

			Debug.Log("Showing ad...");

			// Show ads.
			_ad.Show();
		}

		public void RegisterGameOver ()
		{
			// The pre-increment counts this game over first: calls 1 to 3 do nothing, and call 4
			// shows the ad and resets the count to 0. The reset also happens when ads are
			// disabled.
			if (++gameOverCount >= gameOverAdInterval)
			{
				ShowInterstital();
				gameOverCount = 0;
			}
		}

		[ContextMenu("Clear all user data")]
		public void ClearData ()
		{
			PlayerPrefs.DeleteAll();
		}
	}
}
