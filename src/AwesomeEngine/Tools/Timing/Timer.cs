using System;
using UnityEngine;

namespace AwesomeEngine.Tools.Timing
{
	/// <summary>
	/// One countdown, advanced by whoever calls Update each frame.
	/// </summary>
	public static class Timer
	{
		private static Action onFinished;

		public static TimeStamp TimeStamp { get; private set; } = new TimeStamp();

		public static void StartCountDown(float seconds, Action onFinished)
		{
			TimeStamp = new TimeStamp { Seconds = seconds };
			Timer.onFinished = onFinished;
		}

		public static void Update()
		{
			// A countdown whose callback belongs to a destroyed object (a game that was left) is
			// dropped.
			if (onFinished == null || onFinished.Target != null && onFinished.Target.Equals(null))
			{
				onFinished = null;
				return;
			}

			TimeStamp.Seconds = Math.Max(0, TimeStamp.Seconds - Time.deltaTime);
			if (TimeStamp.Seconds <= 0)
			{
				Action finished = onFinished;
				onFinished = null;
				finished();
			}
		}
	}
}
