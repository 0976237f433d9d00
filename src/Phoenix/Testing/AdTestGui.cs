/*
 * Shows one of three assigned ads for each button press, and quits the app on Escape.
 */
using Phoenix.Ads;
using UnityEngine;

namespace Phoenix.Testing
{
	public class AdTestGui : MonoBehaviour
	{
		public Ad MainMenuAd;
		public Ad EarnCoinsAd;
		public Ad MoreGamesAd;

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				Application.Quit();
			}
		}

		void OnGUI()
		{
			// Despite the names, vgap is horizontal and hgap is vertical. For example, on a
			// 1920x1080 screen the first button sits at (38.4, 21.6) and is 288x54.
			var vgap = 0.02f*Screen.width;
			var hgap = 0.02f*Screen.height;
			
			var w = 0.15f*Screen.width;
			var h = 0.05f*Screen.height;
			
			var rect = new Rect(vgap, hgap, w, h);
			if(GUI.Button(rect, "Test ad MainMenu"))
			{
				MainMenuAd.Show();
			}

			rect.x = 0.2f*Screen.width;
			if(GUI.Button(rect, "Test ad EarnCoins"))
			{
				EarnCoinsAd.Show();
			}
			
			rect.x = 0.4f*Screen.width;
			if(GUI.Button(rect, "Test ad MoreGames"))
			{
				MoreGamesAd.Show();
			}
		}
	}
}
