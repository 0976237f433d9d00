// Stand-in for the Unibill billing plugin: no store is reached and nothing is ever paid. It reads the
// inventory file the game writes, answers titles and prices from it, and fails every purchase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Unibill
{
	public static class Unibiller
	{
		public static event Action<UnibillState> onBillerReady;
		public static event Action<PurchasableItem> onPurchaseComplete;
		public static event Action<PurchaseFailedEvent> onPurchaseFailed;
		public static event Action<PurchasableItem> onPurchaseRefunded;
		public static event Action<bool> onTransactionsRestored;

		private static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

		public static void Initialise()
		{
			items.Clear();
			var util = new GameObject("UnibillUnityUtil").AddComponent<UnibillUnityUtil>();
			UnityEngine.Object.DontDestroyOnLoad(util);
			try
			{
				using JsonDocument inventory = JsonDocument.Parse(File.ReadAllText(Application.persistentDataPath + "/unibillInventory.json.txt"));
				string platform = inventory.RootElement.GetProperty("androidBillingPlatform").GetString();
				foreach (JsonProperty entry in inventory.RootElement.GetProperty("purchasableItems").EnumerateObject())
				{
					JsonElement store = entry.Value.GetProperty("platforms").GetProperty(platform);
					items[entry.Name] = new PurchasableItem
					{
						Id = entry.Name,
						localizedTitle = entry.Value.GetProperty("name").GetString(),
						localizedPriceString = store.TryGetProperty("priceInLocalCurrency", out JsonElement price) ? price.GetString() : ""
					};
				}
			}
			catch (Exception ex) when (ex is IOException || ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException)
			{
				Debug.LogError("Unibill: inventory could not be read: " + ex.Message);
				onBillerReady?.Invoke(UnibillState.FAILED);
				return;
			}
			onBillerReady?.Invoke(UnibillState.SUCCESS);
		}

		public static PurchasableItem GetPurchasableItemById(string id)
		{
			return items.TryGetValue(id, out PurchasableItem item) ? item : null;
		}

		/// <summary>Nothing is ever paid for here.</summary>
		public static int GetPurchaseCount(string id)
		{
			return 0;
		}

		public static void initiatePurchase(string id, string developerPayload)
		{
			PurchasableItem item = GetPurchasableItemById(id);
			if (item == null)
			{
				Debug.LogError("Unibill: unknown purchasable item \"" + id + "\".");
				return;
			}
			onPurchaseFailed?.Invoke(new PurchaseFailedEvent(item, PurchaseFailureReason.PaymentNotReceived));
		}

		public static void restoreTransactions()
		{
			// Reports success at once without reaching any store, so nothing is restored and
			// onPurchaseComplete never follows, whereas Unibill asks the store for earlier
			// purchases.
			onTransactionsRestored?.Invoke(true);
		}
	}

	public enum UnibillState
	{
		SUCCESS,
		SUCCESS_WITH_ERRORS,
		FAILED
	}

	public enum PurchaseFailureReason
	{
		UserCancelled,
		PaymentNotReceived
	}

	public class PurchasableItem
	{
		public string Id;
		public string localizedTitle;
		public string localizedPriceString;
		public string receipt = "";
	}

	public class PurchaseFailedEvent
	{
		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason)
		{
			PurchasedItem = item;
			Reason = reason;
		}

		public PurchasableItem PurchasedItem { get; }
		public PurchaseFailureReason Reason { get; }
	}

	public class UnibillUnityUtil : MonoBehaviour
	{
	}
}
