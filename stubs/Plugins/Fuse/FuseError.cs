// Stand-in for the Fuse ad SDK plugin: its error codes, the ones this stand-in raises.
namespace FuseMisc
{
	public enum FuseError
	{
		None,
		NotConnected,
		RequestFailed
	}
}
