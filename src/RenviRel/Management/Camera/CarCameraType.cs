/*
 * Names the two views the car camera takes: from behind, or from above.
 */
namespace RenviRel.Management.Camera
{
	public enum CarCameraType
	{
		Backward,
		Topdown
	}
}
