using System;
using System.Collections;
using System.Collections.Generic;
using Phoenix.Ads;
using Phoenix.Billing;
using UnityEngine;
#if UNITY_METRO
using Windows.Storage;
#endif

namespace Phoenix
{
	public class PhoenixCore : MonoBehaviour
	{
		#region public variables

		public bool UseOfflineSettings = true;

		public OfflineSettingsFiletable OfflineSettings;

		public AdManager AdManager;

		public BillerManager BillerManager;

		public string StartScene = "MainMenu";

		public bool LoadStartScene = false;

        public Dictionary<string, string> properties = new Dictionary<string, string>();
		#endregion

		#region private constants

		private const float billerTimeout = 5f;
		
		#endregion

		#region private variables

		private static PhoenixCore instance;

		private AndroidStore androidStore;

		#endregion
		
		#region properties

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static PhoenixCore Instance {
			get { return instance; }
		}

		/// <summary>
		/// Gets the settings.
		/// </summary>
		/// <value>The settings.</value>
		public SettingsDatabase Settings {
			get;
			private set;
		}

		/// <summary>
		/// Gets the biller.
		/// </summary>
		/// <value>The biller.</value>
		public Biller Biller {
			get {
				return BillerManager != null ? BillerManager.Biller : null;
			}
		}
		
		/// <summary>
		/// Gets the android store.
		/// </summary>
		/// <value>The android store.</value>
		public AndroidStore AndroidStore
		{
			get {
				return androidStore;
			}
		}
		#endregion

		#region Monobehaviour implementation

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake() {
			DontDestroyOnLoad(gameObject);
			instance = this;
			
			StartCoroutine(Initialize());
		}

		#endregion

		#region implementation

		/// <summary>
		/// Initialize Phoenix services.
		/// </summary>
		/// <returns>The initialize.</returns>
		private IEnumerator Initialize() {
			Debug.Log("--- Phoenix initializing ---");

			LoadSettings();
			
			yield return StartCoroutine(InitializeAdProviders());
			yield return StartCoroutine(InitializeBilling());
			
			Debug.Log("--- Phoenix initialized ---");
			
			if (LoadStartScene) {
				Application.LoadLevel(StartScene);
			}
		}

		/// <summary>
		/// Initialize the Billing system(s).
		/// </summary>
		/// <returns>The billing.</returns>
		private IEnumerator InitializeBilling() {
			Debug.Log("Initializing billing...");
			
			bool isBillerInitializing = true;

			try {
				BillerManager.Initialize();

				var biller = BillerManager.Biller;
				if (biller == null) {
					Debug.Log("No billers found. Skipping billing.");
					yield break;
				}
				biller.OnInitialized += (obj) => {
					Debug.Log("Biller initialized.");
					isBillerInitializing = false;
				};
				BillerManager.InitializeBiller();
			} catch (Exception ex) {
				Debug.LogError("Critical exception whilst initializing billing: " + ex, this);
			}
			
			float totalTimeWaited = 0;

			while (isBillerInitializing) {
				yield return new WaitForSeconds(0.5f);

				totalTimeWaited += 0.5f;

				if (totalTimeWaited >= billerTimeout) {
					Debug.LogWarning("Biller took too long to initialize! (timout = " + billerTimeout + " seconds)");
					break;
				}
			}
		}

		/// <summary>
		/// Initializes the ad providers.
		/// </summary>
		/// <returns>The ad providers.</returns>
		private IEnumerator InitializeAdProviders() {
			Debug.Log("Initializing ad providers...");
			yield return StartCoroutine(AdManager.Initialize());
		}

		/// <summary>
		/// Load Phoenix settings.
		/// </summary>
		private void LoadSettings() {
			Settings = new SettingsDatabase();
			Settings.LoadSettings();
		}
		
		/// <summary>
		/// Test.
		/// </summary>
		[ContextMenu("Force refresh")]
		public void Test() {
			Settings.NotifyVariableUpdated("pf-test-float", "5");
			Settings.NotifyVariableUpdated("pf-test-string", "String2");
		}

		#endregion
	}
}
