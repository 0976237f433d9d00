/*
 * Common base type for the HUD parts that HudManager looks up among its children.
 */
using UnityEngine;

namespace AwesomeEngine.Gui.Hud.Parts
{
	public class HudPart : MonoBehaviour
	{
	}
}
