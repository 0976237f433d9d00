using UnityEngine;

/// <summary>
/// Turns the camera it is on towards Target while one is set.
/// </summary>
public class LookatJustin : MonoBehaviour
{
	public static GameObject Target;

	void LateUpdate()
	{
		if (Target != null)
		{
			transform.rotation = Quaternion.LookRotation(Target.transform.position - transform.position);
		}
	}
}
