#region — LoggingMode MK.Networking
namespace TorvaRa.Networking
{
	// None, Off and Silent are other names for NoLogging: modules log errors unless set to one of them.
	public enum LoggingMode
	{
		Verbose,
		ErrorsOnly,
		NoLogging,
		None = NoLogging,
		Off = NoLogging,
		Silent = NoLogging
	}
}
#endregion
