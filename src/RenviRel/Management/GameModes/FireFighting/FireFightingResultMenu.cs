/*
 * Result menu for the fire-fighting round. The score is the FiresExtinguished count read from the
 * active game mode, and values are read from and written to PlayerPrefs under keys with the
 * "FireFighting" prefix.
 */
using AwesomeEngine.Core.Managers;
using RenviRel.Gui.Menus;
using UnityEngine;
using GameModeManager = AwesomeEngine.Gameplay.GameMode.GameModeManager;

namespace RenviRel.Management.GameModes.FireFighting
{
	public class FireFightingResultMenu : ResultMenu<int>
	{
		private const string keyPrefix = "FireFighting";

		protected override string FormatString(int value)
		{
			return value.ToString();
		}

		protected override int GetCurrent()
		{
			GameModeManager gm = Manager<GameModeManager>.Instance;
			// The cast throws InvalidCastException if the active game mode is not a
			// FireFightingGameMode.
			FireFightingGameMode ffGm = (FireFightingGameMode) gm.GameMode;
			return ffGm.FiresExtinguished;
		}

		protected override int GetValue(string key)
		{
			// PlayerPrefs.GetInt returns 0 for a key that has never been set.
			return PlayerPrefs.GetInt(key);
		}

		protected override void SetValue(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		protected override string GetKeyPrefix()
		{
			return keyPrefix;
		}
	}
}
