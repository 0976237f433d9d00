using UnityEngine;

/// <summary>
/// The pin target. A pin is down when it is tipped over or knocked off its spot; each pin down scores
/// its points.
/// </summary>
public class PinManager : MonoBehaviour
{
	public Transform[] Pins;
	public int[] Points;
	public float TipAngle = 45.0f;
	public float KnockDistance = 0.5f;

	private Vector3[] startPositions;
	private Quaternion[] startRotations;
	private int pinsDown;

	void Awake()
	{
		startPositions = new Vector3[Pins.Length];
		startRotations = new Quaternion[Pins.Length];
		for (int i = 0; i < Pins.Length; ++i)
		{
			startPositions[i] = Pins[i].position;
			startRotations[i] = Pins[i].rotation;
		}
	}

	/// <summary>
	/// True when the number of pins down changed since the last call.
	/// </summary>
	public bool CheckPins()
	{
		int down = 0;
		for (int i = 0; i < Pins.Length; ++i)
		{
			if (IsDown(i)) down++;
		}
		bool changed = down != pinsDown;
		pinsDown = down;
		return changed;
	}

	public int GetScore()
	{
		int score = 0;
		for (int i = 0; i < Pins.Length; ++i)
		{
			if (IsDown(i)) score += Points[i];
		}
		return score;
	}

	public void ResetScores()
	{
		for (int i = 0; i < Pins.Length; ++i)
		{
			Pins[i].position = startPositions[i];
			Pins[i].rotation = startRotations[i];
		}
	}

	private bool IsDown(int i)
	{
		return Vector3.Angle(Pins[i].up, startRotations[i] * Vector3.up) > TipAngle
			|| Vector3.Distance(Pins[i].position, startPositions[i]) > KnockDistance;
	}
}
