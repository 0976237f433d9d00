namespace Phoenix
{
	/// <summary>
	/// GooglePlay comes first: PhoenixCore never sets its store, so it is the default.
	/// </summary>
	public enum AndroidStore
	{
		GooglePlay,
		Amazon
	}
}
