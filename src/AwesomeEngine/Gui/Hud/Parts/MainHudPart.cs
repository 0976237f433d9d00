/*
 * Stacks the pause menu through MenuManager when its pause button is clicked; buttonPause must be
 * assigned before Awake.
 */
using AwesomeEngine.Gui.Components;
using AwesomeEngine.Gui.Menu;

namespace AwesomeEngine.Gui.Hud.Parts
{
	public class MainHudPart : HudPart
	{
		public Button buttonPause;

		private void Awake()
		{
			buttonPause.OnClicked += OnPauseClicked;
		}

		private void OnPauseClicked(GuiComponent sender)
		{
			MenuManager.Instance.ActivatePauseMenu();
		}
	}
}
