using AwesomeEngine.Core.Managers;
using UnityEngine;

namespace AwesomeEngine.Gui.Hud.Components
{
	/// <summary>
	/// Turns every frame, while a target is set, to point from the main player to the target on
	/// the ground plane.
	/// </summary>
	public class ObjectivePointer : MonoBehaviour
	{
		public Transform target;

		private void Update()
		{
			if (target != null)
			{
				Vector3 direction = target.position - Manager<WorldManager>.Instance.MainPlayer.GetTransform().position;
				direction.y = 0;
				transform.rotation = Quaternion.LookRotation(direction);
			}
		}
	}
}
