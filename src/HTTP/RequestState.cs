namespace HTTP {
	/// <summary>
	/// Waiting is 0 and the default. This enum has no failure state.
	/// </summary>
	public enum RequestState
	{
		Waiting,					// Request is waiting to connect (or just created)
	
	 	Reading, 						// We are reading the response
		
		Done
	}
}
