using UnityEngine;

namespace RenviRel.Management.Camera
{
	/// <summary>
	/// Follows its target from behind, or from above when the car camera type is Topdown.
	/// </summary>
	public class CarThirdPersonCamera : MonoBehaviour
	{
		public Transform Target;

		public float distance = 8.0f;
		public float height = 3.0f;
		public float topdownHeight = 25.0f;

		private void LateUpdate()
		{
			if (Target == null)
			{
				return;
			}

			CarManager carManager = CarManager.Instance;
			if (carManager != null && carManager.CarCameraType == CarCameraType.Topdown)
			{
				transform.position = Target.position + Vector3.up * topdownHeight;
				transform.rotation = Quaternion.LookRotation(-Vector3.up, Target.forward);
			}
			else
			{
				transform.position = Target.position - Target.forward * distance + Vector3.up * height;
				transform.rotation = Quaternion.LookRotation(Target.position - transform.position);
			}
		}
	}
}
