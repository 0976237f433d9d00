using UnityEngine;

/// <summary>
/// A one-shot timer on level time: TimeOut is true once the started time has passed, until stopped.
/// </summary>
public class LGTimer
{
	private bool _running;
	private float _endTime;

	public void Start(float seconds)
	{
		_running = true;
		_endTime = Time.timeSinceLevelLoad + seconds;
	}

	public void Stop()
	{
		_running = false;
	}

	public bool TimeOut()
	{
		return _running && Time.timeSinceLevelLoad >= _endTime;
	}
}
