/*
 * Checks the ad, settings and billing layer through the core singleton. Boot loads the settings,
 * starts the ad providers and then the biller, and later tests exercise subscriptions, placements,
 * providers and purchase events. BootWith boots on settings built by joining Prop strings, and
 * Fresh is called between two boots inside one test. Some tests build a settings database, an ad
 * or provider events directly to check single rules. Static FuseSDK fields are assigned before the
 * boot that is meant to see them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Phoenix;
using Phoenix.Ads;
using Phoenix.Ads.AdProviders;
using Phoenix.Billing;
using Phoenix.Billing.Integrations.Unibill;
using Unibill;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PhoenixTests : GameTest
	{
		[Fact]
		public void StartupLoadsSettingsThenProvidersByPriorityThenBillingThenTheStartScene()
		{
			Boot();

			PhoenixCore core = PhoenixCore.Instance;
			Assert.True(core.Settings.AreSettingsLoaded);
			Assert.Equal("zone-main-menu", core.Settings.GetSetting("pf-fuse-zoneid-main_menu"));
			// The providers are expected in the order fuse then gmg, each initialized, and each
			// placement's first provider follows its setting.
			Assert.Equal(new[] { "fuse", "gmg" }, core.AdManager.AdProviderManager.AdProviders.Select(p => p.GetTag()));
			Assert.All(core.AdManager.AdProviderManager.AdProviders, p => Assert.True(p.InitializationResult.WasSuccessful));
			Assert.Equal("fuse", core.AdManager.GetAdPlacement("game_over").AdProviders[0].GetTag());
			Assert.Equal("gmg", core.AdManager.GetAdPlacement("more_games").AdProviders[0].GetTag());
			Assert.True(Logged("Biller initialized."));
			// The boot is expected to log no errors at all.
			NoErrors();
		}

		[Fact]
		public void SubscribersGetTheLoadedValueAndForcedRefreshes()
		{
			Boot();
			Load("SdkTest");
			Run(0.1f);
			var target = Get<TestTarget>("TestTarget");
			// Subscribers are expected to hold the loaded values 7.5 and FromSettings once the
			// scene has run, and sending Test to the core pushes 5 and String2 to them.
			Assert.Equal(7.5f, target.TestFloat);
			Assert.Equal("FromSettings", target.TestString);

			Find("PhoenixCore").SendMessage("Test");

			Assert.Equal(5f, target.TestFloat);
			Assert.Equal("String2", target.TestString);
		}

		[Fact]
		public void SettingsRules()
		{
			var settings = new SettingsDatabase();
			// Each bad input logs its own message, and none of the three leaves the settings
			// marked as loaded.
			settings.LoadSettings(new TextAsset("not xml") { name = "broken" });
			Assert.True(Logged("File can't be parsed. File name: broken."));
			settings.LoadSettings(new TextAsset("<Other/>"));
			Assert.True(Logged("Root node \"Phoenix\" could not be found."));
			settings.LoadSettings(new TextAsset("<Phoenix/>"));
			Assert.True(Logged("Configuration node \"Configuration\" could not be found."));
			Assert.False(settings.AreSettingsLoaded);

			settings.AddSetting("word", "abc");
			settings.AddSetting("fraction", "1.5");
			// Conversion is strict per type: abc is no float, 1.5 is no int, and a missing key
			// fails even when asked for as a string.
			Assert.False(settings.TryGetSetting("word", out float _));
			Assert.False(settings.TryGetSetting("fraction", out int _));
			Assert.False(settings.TryGetSetting("missing", out string _));
			// de-DE writes the decimal point as a comma, yet 1.5 still parses to 1.5, so float
			// parsing does not follow the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.True(settings.TryGetSetting("fraction", out float fraction));
			Assert.Equal(1.5f, fraction);

			float received = 0;
			// Subscribe calls back with the current value at once, so received becomes 1.5. The
			// word key never parses as a float, neither when subscribing nor on the later update,
			// so received stays 1.5.
			settings.Subscribe("fraction", (float value) => received = value);
			Assert.Equal(1.5f, received);
			settings.Subscribe("word", (float value) => received = value);
			settings.NotifyVariableUpdated("word", "still not a number");
			Assert.Equal(1.5f, received);
		}

		[Fact]
		public void ASubscriptionIsDroppedWithItsDestroyedTarget()
		{
			Boot();
			Load("SdkTest");
			Run(0.1f);
			// Once the target is destroyed and a frame has run, a forced Test is expected to log
			// no setter calls.
			Object.Destroy(Find("TestTarget"));
			Run(0.1f);
			int mark = Mark();

			PhoenixCore.Instance.Test();

			Assert.False(Logged("TestString set to", mark));
			Assert.False(Logged("TestFloat set to", mark));
		}

		[Fact]
		public void AFuseAdIsCachedThenShown()
		{
			Boot();
			Load("SdkTest");
			var ad = Get<Ad>("AdTest/EarnCoinsAd");
			int mark = Mark();

			// The cache is expected to finish within 1.1 seconds without showing anything, and a
			// Show then uses up the cached ad.
			ad.Cache();
			Assert.True(Logged("Caching ad \"earn_coins\" using AdProvider \"fuse\".", mark));
			Run(1.1f);
			Assert.True(Logged("Ad cache done for AdPlacement \"earn_coins\".", mark));
			Assert.False(Logged("Fuse: showing ad for zone \"zone-earn-coins\"", mark));

			ad.Show();
			Assert.True(Logged("Fuse: showing ad for zone \"zone-earn-coins\".", mark));
			Assert.False(ad.GetCurrentAdProvider().IsAdCached(PhoenixCore.Instance.AdManager.GetAdPlacement("earn_coins")));

			// Shown while a plain cache poll runs: that poll shows it once the ad is there again.
			ad.Cache();
			// FUSE Show uses up the pending ad, so the next Show finds nothing cached. FUSE
			// Preload then brings an ad back, and the waiting poll is expected to show it.
			EngineHost.PressGui("FUSE Show");
			Run(0.05f);
			mark = Mark();
			ad.Show();
			EngineHost.PressGui("FUSE Preload");
			Run(1.1f);
			Assert.True(Logged("Fuse: showing ad for zone \"zone-earn-coins\".", mark));
		}

		[Fact]
		public void GetMoreGamesOpensItsLink()
		{
			Boot();
			Load("SdkTest");

			Get<Ad>("AdTest/MoreGamesAd").Show();

			Assert.True(Logged("OpenURL: https://example.com/more-games"));
		}

		[Fact]
		public void UnibillStartsFromTheWrittenInventoryAndAnswersUnpaid()
		{
			Boot();
			Biller biller = PhoenixCore.Instance.Biller;
			// The Unibill inventory file written during boot is read back: coins is consumable and
			// no_ads is non-consumable.
			using (JsonDocument inventory = JsonDocument.Parse(File.ReadAllText(Application.persistentDataPath + "/unibillInventory.json.txt")))
			{
				JsonElement items = inventory.RootElement.GetProperty("purchasableItems");
				Assert.Equal("Consumable", items.GetProperty("coins").GetProperty("@purchaseType").GetString());
				Assert.Equal("NonConsumable", items.GetProperty("no_ads").GetProperty("@purchaseType").GetString());
			}
			Assert.True(biller.IsInitialized);
			Assert.Equal("Coins", biller.GetPurchaseTitle("coins"));
			var failed = new List<string>();
			biller.OnPurchaseFailed += failed.Add;

			// The first purchase is expected to fail for coins and leave its purchase count at 0.
			biller.InitiatePurchase(PhoenixCore.Instance.BillerManager.Purchases[0]);

			Assert.Equal(new[] { "coins" }, failed);
			Assert.Equal(0, biller.GetPurchaseCount("coins"));
		}

		[Fact]
		public void InventoryEntriesWithAndWithoutStoreOverrides()
		{
			Boot();
			Biller biller = PhoenixCore.Instance.Biller;
			using (JsonDocument inventory = JsonDocument.Parse(File.ReadAllText(Application.persistentDataPath + "/unibillInventory.json.txt")))
			{
				JsonElement items = inventory.RootElement.GetProperty("purchasableItems");
				// Only coins carries a Google Play id override, while no_ads and the App Store
				// entry for coins are empty objects. The matching prices are expected as "1" and
				// an empty string.
				JsonElement coins = items.GetProperty("coins").GetProperty("platforms").GetProperty("GooglePlay");
				Assert.Equal("com.renvirel.coins", coins.GetProperty("GooglePlay.Id").GetString());
				Assert.Empty(items.GetProperty("no_ads").GetProperty("platforms").GetProperty("GooglePlay").EnumerateObject());
				Assert.Empty(items.GetProperty("coins").GetProperty("platforms").GetProperty("AppleAppStore").EnumerateObject());
			}
			Assert.Equal("1", biller.GetPurchasePrice("coins"));
			Assert.Equal("", biller.GetPurchasePrice("no_ads"));
		}

		[Fact]
		public void ACancelledPurchaseIsNotAFailure()
		{
			Boot();
			var unibill = (UnibillIntegration)PhoenixCore.Instance.Biller;
			var cancelled = new List<string>();
			var failed = new List<string>();
			unibill.OnPurchaseCancelled += cancelled.Add;
			unibill.OnPurchaseFailed += failed.Add;
			PurchasableItem coins = Unibiller.GetPurchasableItemById("coins");

			// UserCancelled goes only to the cancelled handler, and PaymentNotReceived goes only
			// to the failed handler.
			unibill.UnibillOnPurchaseFailed(new PurchaseFailedEvent(coins, PurchaseFailureReason.UserCancelled));
			unibill.UnibillOnPurchaseFailed(new PurchaseFailedEvent(coins, PurchaseFailureReason.PaymentNotReceived));

			Assert.Equal(new[] { "coins" }, cancelled);
			Assert.Equal(new[] { "coins" }, failed);
		}

		[Fact]
		public void TheAdTestScreen()
		{
			Boot();
			Load("SdkTest");
			// The last drawn screen is expected to list one button for each test ad.
			Assert.Contains("[Test ad EarnCoins]", EngineHost.LastScreen);
			int mark = Mark();

			EngineHost.PressGui("Test ad MainMenu");
			Run(1.2f);
			EngineHost.PressGui("Test ad MoreGames");
			Run(0.1f);

			Assert.True(Logged("Fuse: showing ad for zone \"zone-main-menu\".", mark));
			Assert.True(Logged("OpenURL: https://example.com/more-games", mark));
		}

		[Fact]
		public void TheSdkTestScreen()
		{
			Boot();
			Load("SdkTest");
			int mark = Mark();

			// Each button is followed by a short run so that its result is logged before the next
			// press.
			foreach (string button in new[] { "Test purchase", "FUSE Preload", "FUSE Is available", "FUSE Show" })
			{
				EngineHost.PressGui(button);
				Run(0.05f);
			}

			Assert.True(Logged("Buying Coins with ID coins (costs 1)", mark));
			Assert.True(Logged("Is available: True, error:None", mark));
			Assert.True(Logged("Fuse AdWillClose called.", mark));
			EngineHost.PressKey(KeyCode.Escape);
			Run(0.05f);
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void PlacementRules()
		{
			// pf-ad-0 has no equals sign, so it is logged and skipped, and lost names an unknown
			// provider, so it gets no placement. For kept, the later entry sets fuse as its first
			// provider. pf-ad-4 is absent, and pf-ad-5 is expected to stay unread.
			BootWith(Prop("pf-fuse-appid", "app") + Prop("pf-ad-0", "no-equals-sign") + Prop("pf-ad-1", "lost=nowhere")
				+ Prop("pf-ad-2", "kept=gmg,extra") + Prop("pf-ad-3", "kept=fuse") + Prop("pf-ad-5", "after_gap=gmg"));
			Run(1);
			AdManager ads = PhoenixCore.Instance.AdManager;

			Assert.True(Logged("Invalid placement syntax: \"no-equals-sign\". Ignoring placement."));
			Assert.Null(ads.GetAdPlacement("lost"));
			Assert.Equal("fuse", ads.GetAdPlacement("kept").AdProviders[0].GetTag());
			Assert.Null(ads.GetAdPlacement("after_gap"));
		}

		[Fact]
		public void ProvidersStartByPriorityAndADuplicateTagIsReachableOnlyFirst()
		{
			Boot();
			AdProviderManager manager = PhoenixCore.Instance.AdManager.AdProviderManager;
			// Reparenting moves fuse to the last child, yet the list is still fuse, gmg, gmg, so
			// the order comes from priority and not from sibling order. The duplicate gmg stays in
			// the list and is initialized, but GetProvider returns the first provider with that
			// tag.
			Transform fuse = manager.AdProvidersRoot.GetChild(0);
			fuse.parent = null;
			fuse.parent = manager.AdProvidersRoot;
			var duplicate = new GameObject("SecondGetMoreGames").AddComponent<GetMoreGamesAdProvider>();
			duplicate.transform.parent = manager.AdProvidersRoot;

			manager.StartCoroutine(manager.Initialize());
			Run(1);

			Assert.Equal(new[] { "fuse", "gmg", "gmg" }, manager.AdProviders.Select(p => p.GetTag()));
			Assert.True(Logged("Provider \"SecondGetMoreGames\" has a tag (gmg) that is already in use by GetMoreGames. Ignoring."));
			Assert.Equal("GetMoreGames", manager.GetProvider("gmg").name);
			Assert.True(duplicate.Initialized);
		}

		[Fact]
		public void InitAndCacheTimeouts()
		{
			FuseSDK.ServerGameConfiguration = null;
			// An init timeout of 3 is expected to log the configuration timeout changing from 5 to
			// 2. With no server configuration, fuse still counts as initialized and reports a
			// message.
			BootWith(Prop("pf-fuse-appid", "app") + Prop("pf-fuse-init-timeout", "3") + Prop("pf-ad-cache-timeout", "3")
				+ Prop("pf-ad-0", "no_zone=fuse"));
			Assert.True(Logged("Changing the game configuration retrieval timeout from 5 to 2."));
			Assert.True(Logged("AdProvider \"fuse\" initialized successfully. Message: Game configuration could not be loaded."));
			AdManager ads = PhoenixCore.Instance.AdManager;
			AdProvider fuse = ads.AdProviderManager.GetProvider("fuse");

			AdPlacement noZone = ads.GetAdPlacement("no_zone");
			// With a cache timeout of 3, no failure is logged after 2.1 seconds, and one is logged
			// by 3.1 seconds.
			fuse.CacheAd(noZone);
			Run(2.1f);
			Assert.False(Logged("Cache failed"));
			Run(1);
			Assert.True(Logged("Cache failed for AdPlacement \"no_zone\" using AdProvider \"fuse\"."));
		}

		[Fact]
		public void FuseLoginErrorAndGameConfiguration()
		{
			// Without an app id the fuse login fails and the provider is disabled, so showing the
			// menu placement finds no provider.
			BootWith(Prop("pf-ad-0", "menu=fuse"));
			AdProvider fuse = PhoenixCore.Instance.AdManager.AdProviderManager.GetProvider("fuse");
			Assert.True(Logged("Fuse login error: NotConnected"));
			Assert.False(fuse.InitializationResult.WasSuccessful);
			Assert.False(fuse.enabled);
			var ad = new GameObject("Ad").AddComponent<Ad>();
			ad.PlacementID = "menu";
			ad.Show();
			Assert.True(Logged("Couldn't show AdPlacement \"menu\" because no associated AdProvider could be found."));

			Fresh();
			FuseSDK.ServerGameConfiguration = null;
			BootWith(Prop("pf-fuse-appid", "app"));
			Assert.True(Logged("AdProvider \"fuse\" initialized successfully. Message: Game configuration could not be loaded."));

			Fresh();
			// A server game configuration value is expected to replace the local gmg link as the
			// provider's url.
			FuseSDK.ServerGameConfiguration = new Dictionary<string, string> { { "pf-gmg-link", "https://example.com/elsewhere" } };
			BootWith(Prop("pf-fuse-appid", "app") + Prop("pf-gmg-link", "https://example.com/first"));
			Assert.Equal("https://example.com/elsewhere", ((GetMoreGamesAdProvider)PhoenixCore.Instance.AdManager.AdProviderManager.GetProvider("gmg")).url);
		}
	}
}
