/*
 * On each physics step, copies each rear wheel's rotation and height onto its imposed transform.
 * The imposed transforms keep their own x and z positions.
 */
using UnityEngine;

namespace RenviRel.Management.GameModes.FireFighting
{
	public class FireTruckWheelPatch : MonoBehaviour
	{
		public Transform RearLeft;
		public Transform RearRight;

		public Transform ImposeRearLeft;
		public Transform ImposeRearRight;

		private void FixedUpdate()
		{
			PatchWheel(RearLeft, ImposeRearLeft);
			PatchWheel(RearRight, ImposeRearRight);
		}

		private void PatchWheel(Transform from, Transform to)
		{
			to.rotation = from.rotation;
			// Only y is copied; x and z stay as they were on the target transform.
			Vector3 temp = to.position;
			temp.y = from.position.y;
			to.position = temp;
		}
	}
}
