using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
#if UNITY_METRO
using Windows.Storage;
#endif
using UnityEngine;

namespace Phoenix
{
	/// <summary>
	/// The Phoenix settings handler.
	/// </summary>
	public class SettingsDatabase
	{
		#region public variables

		public Dictionary<string, string> settings = new Dictionary<string, string>();

		#endregion

		#region private variables

		private Dictionary<string, SubscriptionBucket> buckets = new Dictionary<string, SubscriptionBucket>();

		#endregion

		#region properties

		/// <summary>
		/// Gets a value indicating whether the settings are loaded.
		/// </summary>
		/// <value><c>true</c> if the settings are loaded; otherwise, <c>false</c>.</value>
		public bool AreSettingsLoaded { get; private set; }

		#endregion

		#region methods

		/// <summary>
		/// Loads the settings.
		/// </summary>
		public void LoadSettings() {
			Debug.Log("Loading Phoenix settings...");
			
			PhoenixCore core = PhoenixCore.Instance;
			
			TextAsset settingsFile = null;
			
			if (core.UseOfflineSettings) {
				settingsFile = core.OfflineSettings.GetSettings();
			}
			
			if (settingsFile == null) {
				Debug.LogWarning("No Phoenix settings could be found. Offline mode = " + core.UseOfflineSettings);
				return;
			}

			LoadSettings(settingsFile);
		}

		/// <summary>
		/// Loads the settings from string.
		/// </summary>
		/// <param name="settingsFile">The settings as a string.</param>
		public void LoadSettings(TextAsset settingsFile) {
			if (settingsFile == null) {
				ReportSettingsParseError("File is null.");
				return;
			}
			
			XDocument xml = null;
			try {
				xml = XDocument.Parse(settingsFile.text);
			}
			catch (Exception ex) {
				ReportSettingsParseError("File can't be parsed. File name: " + settingsFile.name + ". Exception: " + ex);
				return;
			}


			if (!xml.Root.Name.ToString().Equals("Phoenix")) {
				ReportSettingsParseError("Root node \"Phoenix\" could not be found.");
				return;
			}
			
			XElement configuration = xml.Root.Element("Configuration");
			if (configuration == null) {
				ReportSettingsParseError("Configuration node \"Configuration\" could not be found.");
				return;
			}
			
			IEnumerable<XElement> nodes = configuration.Elements("prop");
			if (nodes == null) {
				ReportSettingsParseError("Unable to find settings in configuration node. Please make sure your properties use the element name \"prop\".");
			}
			
			foreach (var node in nodes) {
				if (node.Attributes() == null) continue;
				
				XAttribute name = node.Attribute("name");
				XAttribute value = node.Attribute("value");
				
				if (name == null || value == null) continue;

				AddSetting(name.Value, value.Value);
			}
			
			AreSettingsLoaded = true;
			
			Debug.Log("Loaded " + settings.Count + " settings.");
		}

		/// <summary>
		/// Adds the setting.
		/// </summary>
		/// <param name="key">The setting key.</param>
		/// <param name="value">The setting value.</param>
		public void AddSetting(string key, string value) {
			settings[key] = value;
			
			NotifyVariableUpdated(key, value);
		}

		/// <summary>
		/// Adds the settings.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public void AddSettings(Dictionary<string, string> settings) {
			foreach (KeyValuePair<string, string> pair in settings) {
				AddSetting(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Gets the setting.
		/// </summary>
		/// <returns>The setting.</returns>
		/// <param name="key">The setting key.</param>
		public string GetSetting(string key) {
			string setting;

			if (settings.TryGetValue(key, out setting)) {
				return setting;
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Tries the get a setting.
		/// </summary>
		/// <returns><c>true</c>, if setting was found, <c>false</c> otherwise.</returns>
		/// <param name="settingKey">The setting key.</param>
		/// <param name="settingValue">The setting value (output).</param>
		public bool TryGetSetting(string settingKey, out string settingValue) {
			return settings.TryGetValue(settingKey, out settingValue);
		}

		/// <summary>
		/// Tries the get a setting.
		/// </summary>
		/// <returns><c>true</c>, if setting was found, <c>false</c> otherwise.</returns>
		/// <param name="settingKey">The setting key.</param>
		/// <param name="settingValue">The setting value (output).</param>
		public bool TryGetSetting(string settingKey, out float settingValue) {
			string value;
			if (TryGetSetting(settingKey, out value)) {
				return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out settingValue);
			}

			settingValue = 0;
			return false;
		}

		/// <summary>
		/// Tries the get a setting.
		/// </summary>
		/// <returns><c>true</c>, if setting was found, <c>false</c> otherwise.</returns>
		/// <param name="settingKey">The setting key.</param>
		/// <param name="settingValue">The setting value (output).</param>
		public bool TryGetSetting(string settingKey, out int settingValue) {
			string value;
			if (TryGetSetting(settingKey, out value)) {
				return int.TryParse(value, out settingValue);
			}
			
			settingValue = 0;
			return false;
		}

		/// <summary>
		/// Clears the loaded settings.
		/// </summary>
		public void ClearSettings() {
			settings.Clear();
			AreSettingsLoaded = false;
		}

		/// <summary>
		/// Reports a settings parsing error.
		/// </summary>
		/// <param name="reason">The error reason.</param>
		private void ReportSettingsParseError(string reason) {
			Debug.LogError("Unable to process the provided Phoenix settings file: " + reason, PhoenixCore.Instance);
		}
		#endregion

		#region subscriptions

		/// <summary>
		/// Should be called whenever a setting is updated. Determines whether any components or objects are subscribed
		/// to the setting key, and alerts them
		/// </summary>
		/// <param name="settingKey">The updated setting's key</param>
		/// <param name="newValue">The new updated value</param>
		public void NotifyVariableUpdated(string settingKey, string newValue) {
			SubscriptionBucket bucket;
			if (buckets.TryGetValue(settingKey, out bucket)) {
				bucket.Clean();
				for (var i = 0; i < bucket.Subscriptions.Count; i++) {
					var sub = bucket.Subscriptions[i];
					sub.Notify(newValue);
				}
			}
		}

		/// <summary>
		/// Subscribes to updates for the given setting key. When the setting key's value is updated, the action
		/// will be called with the new value.
		/// If the setting is already loaded, the action is called immediately with its current value.
		/// </summary>
		/// <param name="settingKey">The setting key to listen for updates to.</param>
		/// <param name="setter">A callback for with the new value, in the form of an Action with the specified type.</param>
		public void Subscribe(string settingKey, Action<float> setter) {
			AddSubscription(settingKey, new Subscription {
				FloatSetter = setter
			});
		}

		public void Subscribe(string settingKey, Action<int> setter) {
			AddSubscription(settingKey, new Subscription {
				IntSetter = setter
			});
		}
	
		public void Subscribe(string settingKey, Action<string> setter) {
			AddSubscription(settingKey, new Subscription {
				StringSetter = setter
			});
		}

		private void AddSubscription(string settingKey, Subscription subscription) {
			var bucket = GetBucket(settingKey);
			bucket.AddSubscription(subscription);
			string outputVal;
			if (TryGetSetting(settingKey, out outputVal)) {
				subscription.Notify(outputVal);
			}
		}

		private SubscriptionBucket GetBucket(string settingKey) {
			SubscriptionBucket bucket;
			if (!buckets.TryGetValue(settingKey, out bucket)) {
				bucket = new SubscriptionBucket();
				buckets[settingKey] = bucket;
			}
			return bucket;
		}

		private class SubscriptionBucket {
			private List<Subscription> cleanBuffer = new List<Subscription>();
			public List<Subscription> Subscriptions = new List<Subscription>();

			public void Clean() {
				cleanBuffer.Clear();
				for (var i = 0; i < Subscriptions.Count; i++) {
					var sub = Subscriptions[i];
					if (!sub.DoesCallbackObjectExist()) {
						cleanBuffer.Add(sub);
					}
				}
				for (var i = 0; i < cleanBuffer.Count; i++) {
					Subscriptions.Remove(cleanBuffer[i]);
				}
				cleanBuffer.Clear();
			}

			public void AddSubscription(Subscription subscription) {
				Subscriptions.Add(subscription);
			}
		}

		private class Subscription {
			public bool DoesCallbackObjectExist() {
				return FloatSetter != null && !IsTargetNull(FloatSetter.Target) ||
				IntSetter != null && !IsTargetNull(IntSetter.Target) ||
				StringSetter != null && !IsTargetNull(StringSetter.Target);
			}


			public void Notify(string newValue) {
				if (!DoesCallbackObjectExist())
					return;
				if (FloatSetter != null) {
					float floatval;
					if (float.TryParse(newValue, NumberStyles.Float, CultureInfo.InvariantCulture, out floatval)) {
						FloatSetter(floatval);
					}
				} else if (IntSetter != null) {
					int intval;
					if (int.TryParse(newValue, out intval)) {
						IntSetter(intval);
					}
				} else if (StringSetter != null) {
					StringSetter(newValue);
				}
			}

			private bool IsTargetNull(object target) {
				return target == null || target.Equals(null);
			}


			public Action<float> FloatSetter;
			public Action<int> IntSetter;
			public Action<string> StringSetter;
		}

		#endregion
	}
}
