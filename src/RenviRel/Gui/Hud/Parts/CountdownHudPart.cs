/*
 * Adds a single TextMesh reference to a HudPart; nothing here writes to it.
 */
using AwesomeEngine.Gui.Hud.Parts;
using UnityEngine;

namespace RenviRel.Gui.Hud.Parts
{
	public class CountdownHudPart : HudPart
	{
		public TextMesh textCountdown;
	}
}
