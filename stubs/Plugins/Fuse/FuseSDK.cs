// Stand-in for the Fuse ad SDK plugin: no ad network is reached. A session starts when the object has an
// app ID; a preloaded zone has one ad ready until it is shown. The empty zone ID is no zone and never has an ad.
using System;
using System.Collections.Generic;
using FuseMisc;
using UnityEngine;

public class FuseSDK : MonoBehaviour
{
	public string AndroidAppID = "";
	public string iOSAppID = "";
	public bool StartAutomatically;

	/// <summary>What the server sends as the game configuration; null when it sends none.</summary>
	public static Dictionary<string, string> ServerGameConfiguration = new Dictionary<string, string>();

	public static event Action SessionStartReceived;
	public static event Action<FuseError> SessionLoginError;
	public static event Action GameConfigurationReceived;
	public static event Action<bool, FuseError> AdAvailabilityResponse;
	public static event Action AdWillClose;

	private static FuseSDK instance;
	private static Dictionary<string, string> gameConfiguration = new Dictionary<string, string>();
	private static HashSet<string> availableZones = new HashSet<string>();

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		if (StartAutomatically) StartSession();
	}

	public static void StartSession()
	{
		if (instance == null || string.IsNullOrEmpty(instance.AndroidAppID))
		{
			SessionLoginError?.Invoke(FuseError.NotConnected);
			return;
		}
		SessionStartReceived?.Invoke();
		if (ServerGameConfiguration != null)
		{
			gameConfiguration = new Dictionary<string, string>(ServerGameConfiguration);
			GameConfigurationReceived?.Invoke();
		}
	}

	public static Dictionary<string, string> GetGameConfiguration()
	{
		return gameConfiguration;
	}

	public static void PreloadAdForZoneID(string zoneID)
	{
		bool available = !string.IsNullOrEmpty(zoneID);
		if (available) availableZones.Add(zoneID);
		AdAvailabilityResponse?.Invoke(available, available ? FuseError.None : FuseError.RequestFailed);
	}

	public static bool IsAdAvailableForZoneID(string zoneID)
	{
		return availableZones.Contains(zoneID);
	}

	public static void ShowAdForZoneID(string zoneID)
	{
		ShowAdForZoneID(zoneID, null);
	}

	public static void ShowAdForZoneID(string zoneID, Dictionary<string, string> options)
	{
		if (!availableZones.Remove(zoneID))
		{
			Debug.Log("Fuse: no ad available for zone \"" + zoneID + "\".");
			return;
		}
		Debug.Log("Fuse: showing ad for zone \"" + zoneID + "\".");
		AdWillClose?.Invoke();
	}
}
