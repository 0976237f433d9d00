/*
 * Kinds of ad; Interstitial is its only member.
 */
namespace Phoenix.Ads
{
	public enum AdType
	{
		Interstitial
	}
}
