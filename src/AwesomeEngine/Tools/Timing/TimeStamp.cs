namespace AwesomeEngine.Tools.Timing
{
	/// <summary>
	/// A span of seconds, shown as a clock (m:ss).
	/// </summary>
	public class TimeStamp
	{
		public float Seconds;

		public override string ToString()
		{
			int whole = (int)Seconds;
			return whole / 60 + ":" + (whole % 60).ToString("00");
		}
	}
}
