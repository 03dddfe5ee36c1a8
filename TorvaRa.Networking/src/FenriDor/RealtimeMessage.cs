namespace FenriDor.RealtimeMessages
{
	// Base of every line on the realtime channel; userId is the sender's.
	public class RealtimeMessage
	{
		public string userId;
	}
}
