namespace Phoenix.Ads.AdProviders
{
	/// <summary>
	/// AdProviderManager sorts ascending, so High starts first.
	/// </summary>
	public enum InitializationPriority
	{
		High,
		Low
	}
}
