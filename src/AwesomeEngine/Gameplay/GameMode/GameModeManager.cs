using AwesomeEngine.Core.Managers;

namespace AwesomeEngine.Gameplay.GameMode
{
	public class GameModeManager : Manager<GameModeManager>
	{
		/// <summary>
		/// The scene's game mode.
		/// </summary>
		public GameMode GameMode;

		private void Start()
		{
			GameMode.StartGameMode();
		}
	}
}
