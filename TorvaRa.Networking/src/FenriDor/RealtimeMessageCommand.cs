namespace FenriDor.RealtimeMessages
{
	// Channel control: JOIN, LEAVE, DISCONNECT and PONG from the client, PING from the server.
	public class RealtimeMessageCommand : RealtimeMessage
	{
		public string command;
		public string data;
	}
}
