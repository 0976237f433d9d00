namespace Phoenix.Ads
{
	/// <summary>
	/// Manual comes first, so an Ad shows nothing until asked.
	/// </summary>
	public enum AdShowMode
	{
		Manual,
		OnStart
	}
}
