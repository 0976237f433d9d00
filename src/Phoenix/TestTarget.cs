/*
 * Binds two fields to Phoenix settings. Each subscription fires at once if the key is already
 * loaded, and again on every later update, including PhoenixCore's Force refresh.
 */
using Phoenix;
using UnityEngine;

namespace Phoenix
{
	public class TestTarget : MonoBehaviour {
		public float TestFloat = 15;
		public string TestString = "String1";

		// The setting keys we'll be *subscribing* for
		public const string SettingKeyTestFloat = "pf-test-float";
		public const string SettingKeyTestString = "pf-test-string";


		void Awake() {
			DontDestroyOnLoad(gameObject);
		}
		
		void Start() {
			var core = PhoenixCore.Instance;

			// Without a PhoenixCore there is no settings database to subscribe to.
			if (core == null) {
				Debug.LogWarning("Test can't init: Phoenix instance not available.");
				return;
			}
			
			var settings = core.Settings;

			// Values that don't parse as a float never reach this callback.
			settings.Subscribe (SettingKeyTestFloat, delegate(float obj) {
				TestFloat = obj;
				Debug.Log ("TestFloat set to " + TestFloat);
			});

			settings.Subscribe (SettingKeyTestString, SetString);
		}

		public void SetString(string test) {
			this.TestString = test;
			Debug.Log ("TestString set to " + TestString);
		}
	}
}
