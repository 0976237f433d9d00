using AwesomeEngine.Gui.Components;
using UnityEngine;

namespace RenviRel.Gui.Hud.Components
{
	/// <summary>
	/// Touch wheel: dragging right steers up to +1, left up to -1; letting go centres it.
	/// </summary>
	public class SteeringWheel : GuiComponent
	{
		/// <summary>
		/// The drag for full lock, as a part of the screen width.
		/// </summary>
		public float range = 0.2f;

		public float SteeringAngle { get; private set; }

		private float startX;

		private void OnMouseDown()
		{
			startX = Input.mousePosition.x;
		}

		private void OnMouseDrag()
		{
			SteeringAngle = Mathf.Clamp((Input.mousePosition.x - startX) / (range * Screen.width), -1.0f, 1.0f);
		}

		private void OnMouseUp()
		{
			SteeringAngle = 0;
		}
	}
}
