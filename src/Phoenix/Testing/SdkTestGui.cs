/*
 * Test screen for billing and Fuse ads. One button logs the price of the first configured Purchase
 * and buys it. Three more buttons preload, query and show a Fuse ad for ZoneID, and the handlers
 * hooked in Start only log the replies.
 */
using Phoenix;
using Phoenix.Billing;
using UnityEngine;

namespace Phoenix.Testing
{
	public class SdkTestGui : MonoBehaviour
	{
		public string ZoneID = "YOUR_FUSE_ZONE_ID";
		
		void Start ()
		{
			FuseSDK.AdAvailabilityResponse += OnAdAvailabilityResponse;
			FuseSDK.AdWillClose += OnAdWillClose;
		}
		
		void Update () {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				Application.Quit();
			}
		}

		void OnGUI()
		{
			var vgap = 0.02f * Screen.width;
			var hgap = 0.02f * Screen.height;
			
			var w = 0.15f * Screen.width;
			var h = 0.05f * Screen.height;
			
			var rect = new Rect(vgap, hgap, w, h);

			if (GUI.Button(rect, "Test purchase")) {
				var core = PhoenixCore.Instance;
				var manager = core.BillerManager;
				var biller = manager.Biller;
				// Uses the first Purchase in the manager's list, so at least one must be
				// configured and a biller must exist.
				var purchase = manager.Purchases[0];

				string price = biller.GetPurchasePrice(purchase.ID);
				
				Debug.Log("Buying " + purchase.name + " with ID " + purchase.ID + " (costs " + price + ")");
				
				biller.InitiatePurchase(purchase);
			}

			// The Fuse buttons sit on a second row at 10% of the height, stepping right to 20% and
			// 40% of the width.
			rect.y = 0.1f*Screen.height;
			if(GUI.Button(rect, "FUSE Preload"))
			{
				Debug.Log("Preloading for zone ID: " + ZoneID);
				FuseSDK.PreloadAdForZoneID(ZoneID);
			}

			rect.x = 0.2f*Screen.width;
			if(GUI.Button(rect, "FUSE Is available"))
			{
				Debug.Log("Is available: " + FuseSDK.IsAdAvailableForZoneID(ZoneID));
			}
			
			rect.x = 0.4f*Screen.width;
			if(GUI.Button(rect, "FUSE Show"))
			{
				FuseSDK.ShowAdForZoneID(ZoneID, null);
			}
		}
		
		private void OnAdAvailabilityResponse(bool isAvailable, FuseMisc.FuseError error)
		{
			Debug.Log("Is available: " + isAvailable + ", error:" + error.ToString());
		}

		private void OnAdWillClose()
		{
			Debug.Log("Fuse AdWillClose called.");
		}
	}
}
