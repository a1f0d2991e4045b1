namespace Server
{
	/// <summary>
	/// Specifies the process state to monitoring of remote commands
	/// </summary>
	public enum CmdState 
	{
		/// <summary>
		/// Command has been placed in the server queue
		/// </summary>
		PendingForStart, 
		
		/// <summary>
		/// Command has been sent to the server, and is awaiting a response
		/// </summary>
		SentAndWaitingForResponse,
		
		/// <summary>
		/// Received a response of some sort
		/// </summary>
		ReceivedResponse,
		
		/// <summary>
		/// Failed and will never receive a response
		/// </summary>
		Failed
	}
}
