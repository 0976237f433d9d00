using AwesomeEngine.Core.Managers;
using UnityEngine;

namespace AwesomeEngine.Audio
{
	/// <summary>
	/// Master volume, and the player's sound choice kept in PlayerPrefs. Setting SoundEnabled leaves
	/// Volume alone; the menus set that.
	/// </summary>
	public class AudioManager : Manager<AudioManager>
	{
		private const string soundEnabledKey = "SoundEnabled";

		public float Volume { get; set; }

		public bool SoundEnabled
		{
			get { return PlayerPrefs.GetInt(soundEnabledKey, 1) == 1; }
			set { PlayerPrefs.SetInt(soundEnabledKey, value ? 1 : 0); }
		}

		protected override void AwakeManager()
		{
			Volume = SoundEnabled ? 1 : 0;
		}
	}
}
