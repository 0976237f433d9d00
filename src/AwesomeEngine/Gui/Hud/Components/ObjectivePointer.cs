using UnityEngine;

namespace AwesomeEngine.Gui.Hud.Components
{
	/// <summary>
	/// Turns to point at its target every frame while one is set.
	/// </summary>
	public class ObjectivePointer : MonoBehaviour
	{
		public Transform target;

		private void Update()
		{
			if (target != null)
			{
				transform.rotation = Quaternion.LookRotation(target.position - transform.position);
			}
		}
	}
}
