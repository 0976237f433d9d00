// Stand-in for the vehicle-physics plugin: the parts of a car that the game reads or sets.
using UnityEngine;

public class CarSound : MonoBehaviour
{
	/// <summary>The engaged gear: 1 forward, 0 neutral, -1 reverse (set by CarControl).</summary>
	public int currentGear;
}

public class CarSettings : MonoBehaviour
{
	/// <summary>When set, CarControl takes its inputs from the game instead of reading the keyboard.</summary>
	public bool externalInput;
}

public class CarCameras : MonoBehaviour
{
}
