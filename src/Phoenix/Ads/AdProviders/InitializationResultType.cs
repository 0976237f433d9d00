/*
 * Outcome of an ad provider's initialization: success, failure, or success with errors.
 */
namespace Phoenix.Ads.AdProviders
{
	public enum InitializationResultType
	{
		Successful,
		Failed,
		SuccessfulWithErrors
	}
}
