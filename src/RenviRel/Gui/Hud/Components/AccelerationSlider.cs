using AwesomeEngine.Gui.Components;
using UnityEngine;

namespace RenviRel.Gui.Hud.Components
{
	/// <summary>
	/// Touch slider: dragging up gives up to +1, down up to -1; letting go gives 0.
	/// </summary>
	public class AccelerationSlider : GuiComponent
	{
		/// <summary>
		/// The drag for full input, as a part of the screen height.
		/// </summary>
		public float range = 0.2f;

		public float Input { get; private set; }

		private float startY;

		private void OnMouseDown()
		{
			startY = UnityEngine.Input.mousePosition.y;
		}

		private void OnMouseDrag()
		{
			Input = Mathf.Clamp((UnityEngine.Input.mousePosition.y - startY) / (range * Screen.height), -1.0f, 1.0f);
		}

		private void OnMouseUp()
		{
			Input = 0;
		}
	}
}
