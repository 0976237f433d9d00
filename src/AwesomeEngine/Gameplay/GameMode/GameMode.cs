using AwesomeEngine.Gui.Hud.Parts;
using UnityEngine;

namespace AwesomeEngine.Gameplay.GameMode
{
	/// <summary>
	/// The rules of a scene. It wakes after the scene's managers; GameModeManager starts it before the
	/// first frame's updates.
	/// </summary>
	public class GameMode : MonoBehaviour
	{
		/// <summary>
		/// The mode's own HUD part.
		/// </summary>
		public HudPart HudPart;

		private void Awake()
		{
			AwakeGameMode();
		}

		protected virtual void AwakeGameMode()
		{
		}

		public virtual void StartGameMode()
		{
		}

		protected void SetHudPartEnabled(bool hudPartEnabled)
		{
			if (HudPart != null)
			{
				HudPart.gameObject.SetActive(hudPartEnabled);
			}
		}
	}
}
