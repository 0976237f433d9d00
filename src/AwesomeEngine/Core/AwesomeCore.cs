using AwesomeEngine.Core.Managers;
using UnityEngine;

namespace AwesomeEngine.Core
{
	/// <summary>
	/// Pauses the game and loads levels. Lives across level loads.
	/// </summary>
	public class AwesomeCore : Manager<AwesomeCore>
	{
		public bool IsPaused
		{
			get { return Time.timeScale == 0; }
			set { Time.timeScale = value ? 0 : 1; }
		}

		protected override void AwakeManager()
		{
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Resumes time first: the pause and game-over menus load while paused.
		/// </summary>
		public void LoadLevel(string levelName)
		{
			IsPaused = false;
			Application.LoadLevel(levelName);
		}

		public void RestartLevel()
		{
			LoadLevel(Application.loadedLevelName);
		}
	}
}
