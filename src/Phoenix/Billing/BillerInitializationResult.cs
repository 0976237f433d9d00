/*
 * Outcome of a biller's initialization, from full success to a critical error.
 */
namespace Phoenix.Billing
{
	public enum BillerInitializationResult
	{
		Success,
		SuccessWithErrors,
		CriticalError
	}
}
