namespace Server
{
	/// <summary>
	/// Specifies the flow of operation
	/// </summary>
	public enum CmdFlow 
	{
		/// <summary>
		/// Does not expect a response.
		/// </summary>
		Directive,
		
		/// <summary>
		/// Expects a response.
		/// </summary>
		Question,
		
		/// <summary>
		/// Combination of Question and Directive.
		/// </summary>
		Exchange
	}
}
