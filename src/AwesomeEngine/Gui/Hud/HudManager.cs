using System.Linq;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Hud.Parts;

namespace AwesomeEngine.Gui.Hud
{
	/// <summary>
	/// The HUD: the parts under it, shown or hidden as a whole.
	/// </summary>
	public class HudManager : Manager<HudManager>
	{
		public static T GetHudPart<T>() where T : HudPart
		{
			if (Instance == null)
			{
				return null;
			}
			return Instance.GetComponentsInChildren<T>(true).FirstOrDefault();
		}

		public void SetHudEnabled(bool hudEnabled)
		{
			gameObject.SetActive(hudEnabled);
		}
	}
}
