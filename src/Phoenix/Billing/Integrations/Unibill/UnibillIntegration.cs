using System.Collections.Generic;
using System.IO;
using System.Text;
using Phoenix.Billing;
using Unibill;
using Unibill.Impl;
using UnityEngine;
using MiniJSON = Unibill.Impl.MiniJSON;

namespace Phoenix.Billing.Integrations.Unibill
{
	/// <summary>
	/// Connects the Unibill plugin to the Phoenix biller. Unibill reads the inventory file written
	/// here when it starts.
	/// </summary>
	public class UnibillIntegration : Biller
	{
		public string AppleStoreSKU = string.Empty;
		public string GooglePlayPublicKey = string.Empty;
		public bool UseAmazonSandbox;
		public bool UseWP8MockingFramework;
		public bool UseW8MockingFramework;

		/// <summary>
		/// Handlers are attached and the inventory file is written before Unibiller.Initialise, so
		/// the file exists when Unibill reads it and no early callback is missed.
		/// </summary>
		public override void Initialize(BillerManager billerManager)
		{
			//Subscribe to events for Unibill events.
			Unibiller.onBillerReady += UnibillOnBillerReady;
			Unibiller.onPurchaseComplete += UnibillOnPurchaseComplete;
			Unibiller.onPurchaseFailed += UnibillOnPurchaseFailed;
			Unibiller.onPurchaseRefunded += UnibillOnPurchaseRefunded;
			Unibiller.onTransactionsRestored += UnibillOnTransactionsRestored;
			
			//Build build json file required for Unibill.
			BuildInventoryJsonFile(billerManager.Purchases);
			
			//Start the Unibill service.
			Unibiller.Initialise();
		}

		/// <summary>
		/// This builds and populates the unibill Inventory.json.txt file, which must be located in the persistentDataPath
		/// folder for the game. It should be a list of simple items from Phoenix's Billing Manager, but with different
		/// fields for the market names.  This should be cleaned up later, as we only need one set of information and use
		/// our simple developer interface.  Perhaps as a future improvement, the developer could say which store the game
		/// was being built for, and only use the sections corresponding to that market.
		/// </summary>
		/// <param name='items'>
		/// The inventory of items to be purchased.
		/// </param>
		private void BuildInventoryJsonFile(List<Purchase> items) {
			var jsonFile = new Dictionary<string, object>();
			var currencyDict = new Dictionary<string, object>();
			var itemsDict = new Dictionary<string, object>();
			
			string billingPlatform;
			// Every Android store other than GooglePlay is written as AmazonAppstore.
			switch(PhoenixCore.Instance.AndroidStore) {
				case AndroidStore.GooglePlay:
					billingPlatform = "GooglePlay";
					break;
				default:
					billingPlatform = "AmazonAppstore";
					break;
			}
			
			jsonFile.Add("iOSSKU", AppleStoreSKU);
			jsonFile.Add("androidBillingPlatform", billingPlatform);
			jsonFile.Add("GooglePlayPublicKey", GooglePlayPublicKey);
			jsonFile.Add("useAmazonSandbox", UseAmazonSandbox);
			jsonFile.Add("UseWP8MockingFramework", UseWP8MockingFramework);
			jsonFile.Add("useHostedConfig", false);
			// Encoded as a JSON null because hosted config is turned off.
			jsonFile.Add("hostedConfigUrl", null);
			jsonFile.Add("UseWin8_1Sandbox", UseW8MockingFramework);
			jsonFile.Add("samsungAppsMode", "PRODUCTION");
			jsonFile.Add("samsungAppsItemGroupId", string.Empty);
			
			// Dictionary.Add throws on a duplicate Purchase ID, which stops Initialize before
			// Unibill starts.
			foreach (var item in items) {
				itemsDict.Add(item.ID, PurchaseToDict(item));
			}
			
			jsonFile.Add("purchasableItems", itemsDict);
			// Always written as an empty object; currencies are not taken from the Purchase list.
			jsonFile.Add("currencies", currencyDict);
			
			string destination = MiniJSON.jsonEncode(jsonFile);
			// Overwrites the file on every launch, so it always matches the current Purchase list.
			File.WriteAllBytes(Application.persistentDataPath + "/unibillInventory.json.txt", Encoding.UTF8.GetBytes(destination));
		}

		private Dictionary<string, object> PurchaseToDict(Purchase item) {
			var purchaseDict = new Dictionary<string, object>();
			var platformDict = new Dictionary<string, object>();
			
			purchaseDict.Add("@id", item.ID);
			purchaseDict.Add("@purchaseType", item.IsConsumable ? "Consumable" : "NonConsumable");
			// Both name and description come from the GameObject name.
			purchaseDict.Add("name", item.gameObject.name);
			purchaseDict.Add("description", item.gameObject.name);
				
			var googlePlayDict = new Dictionary<string, object>();
			// Every store key is always written. Its object stays empty when the purchase has no
			// override for that store.
			if(item.GooglePlay.Override) {
				googlePlayDict.Add("GooglePlay.Id", item.GooglePlay.ID);
				// The price and locale are fixed strings and are not read from the Purchase.
				googlePlayDict.Add("priceInLocalCurrency", "1");
				googlePlayDict.Add("defaultLocale", "en_US");
			}
			platformDict.Add("GooglePlay", googlePlayDict);
				
			var amazonDict = new Dictionary<string, object>();
			if(item.AmazonAppStore.Override) {
				amazonDict.Add("AmazonAppstore.Id", item.AmazonAppStore.ID);
			}
			platformDict.Add("AmazonAppstore", amazonDict);
			
			var samsungDict = new Dictionary<string, object>();
			// Samsung and UnityEditor entries are always empty.
			platformDict.Add("SamsungApps", samsungDict);
				
			var appleDict = new Dictionary<string, object>();
			if(item.AppleAppStore.Override) {
				appleDict.Add("AppleAppStore.Id", item.AppleAppStore.ID);
				appleDict.Add("appleAppStorePriceTier", "1");
				appleDict.Add("screenshotPath", string.Empty);
			}
			platformDict.Add("AppleAppStore", appleDict);
			
			var macDict = new Dictionary<string, object>();
			if(item.MacAppStore.Override) {
				macDict.Add("MacAppStore.Id", item.MacAppStore.ID);
			}
			platformDict.Add("MacAppStore", macDict);
				
			var wp8Dict = new Dictionary<string, object>();
			if(item.WindowsPhone8AppStore.Override) {
				wp8Dict.Add("WindowPhone8.Id", item.WindowsPhone8AppStore.ID);
			}
			platformDict.Add("WindowsPhone8", wp8Dict);
				
			var win8Dict = new Dictionary<string, object>();
			if(item.WindowsAppStore.Override) {
				win8Dict.Add("Windows8_1", item.WindowsAppStore.ID);
			}
			platformDict.Add("Windows8_1", win8Dict);
			
			var editorDict = new Dictionary<string, object>();
			platformDict.Add("UnityEditor", editorDict);
			
			purchaseDict.Add("platforms", platformDict);
			
			return purchaseDict;
		}

		/// <summary>
		/// Initiates a purchase.
		/// </summary>
		/// <param name='purchasableId'>
		/// Id referring to the item being purchased.  This is the ID used to reference the item in the game's code.
		/// </param>
		public override void InitiatePurchase(string purchasableId)
		{
			// The second argument is passed as an empty string.
			Unibiller.initiatePurchase(purchasableId, string.Empty);
		}

		/// <summary>
		/// Returns the local price for the purchase.
		/// </summary>
		/// <returns>
		/// The purchase price.
		/// </returns>
		/// <param name='purchaseId'>
		/// Purchase identifier, referring to the item being purchased.  This is the ID used to reference the item in the game's code.
		/// </param>
		public override string GetPurchasePrice(string purchaseId)
		{
			var item = Unibiller.GetPurchasableItemById(purchaseId);
			return item.localizedPriceString;
		}
		
		/// <summary>
		/// Returns the title of the given item.
		/// </summary>
		/// <returns>
		/// The purchase title.
		/// </returns>
		/// <param name='purchaseId'>
		/// Purchase identifier, referring to the item requested.  This is the ID used to reference the item in the game's code.
		/// </param>
		public override string GetPurchaseTitle(string purchaseId) {
			var item = Unibiller.GetPurchasableItemById(purchaseId);
			return item.localizedTitle;
		}
		
		public override int GetPurchaseCount(string purchaseID) {
			return Unibiller.GetPurchaseCount(purchaseID);
		}
		
		public override void RestoreTransactions() {
			Unibiller.restoreTransactions();
		}

		public void UnibillOnBillerReady(UnibillState state)
		{
			//Move unibill utility to be a child of ourselves, so we're always cleaned up too.
			var unibillUtil = FindObjectOfType<UnibillUnityUtil>();
			if(unibillUtil != null) {
				unibillUtil.transform.parent = transform;
			}

			IsInitialized = state != UnibillState.FAILED;

			// Any other state fires no initialized event.
			switch (state)
			{
				case UnibillState.FAILED:
					FireInitializedEvent(BillerInitializationResult.CriticalError);
					break;
				case UnibillState.SUCCESS:
					FireInitializedEvent(BillerInitializationResult.Success);
					break;
				case UnibillState.SUCCESS_WITH_ERRORS:
					FireInitializedEvent(BillerInitializationResult.SuccessWithErrors);
					break;
			}
		}

		public void UnibillOnPurchaseCancelled(PurchasableItem item)
		{
			FirePurchaseCancelledEvent(item.Id);
		}

		public void UnibillOnPurchaseComplete(PurchasableItem item)
		{
			Debug.Log("Unibill purchase completed.");
			FirePurchaseCompleteEvent(item.Id, item.receipt);
		}

		public void UnibillOnPurchaseFailed(PurchaseFailedEvent failedEvent)
		{
			// A user cancellation is reported as a cancel, not a failure.
			if (failedEvent.Reason == PurchaseFailureReason.UserCancelled)
			{
				FirePurchaseCancelledEvent(failedEvent.PurchasedItem.Id);
			}
			else
			{
				FirePurchaseFailedEvent(failedEvent.PurchasedItem.Id);
			}
		}

		public void UnibillOnPurchaseRefunded(PurchasableItem item)
		{
			FirePurchaseRefundedEvent(item.Id);
		}

		public void UnibillOnTransactionsRestored(bool success)
		{
			FireTransactionsRestoredEvent(success);
		}
	}
}
