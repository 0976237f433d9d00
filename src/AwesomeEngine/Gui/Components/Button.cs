using System;

namespace AwesomeEngine.Gui.Components
{
	/// <summary>
	/// A touch button: touches arrive as Unity's mouse messages on its collider.
	/// </summary>
	public class Button : GuiComponent
	{
		public event Action<GuiComponent> OnClicked;

		public bool IsDown { get; private set; }

		private void OnMouseDown()
		{
			IsDown = true;
		}

		private void OnMouseUp()
		{
			IsDown = false;
		}

		private void OnMouseUpAsButton()
		{
			if (OnClicked != null)
			{
				OnClicked(this);
			}
		}
	}
}
