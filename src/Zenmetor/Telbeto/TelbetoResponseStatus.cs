namespace zenmetor.Telbeto
{
	/// <summary>
	/// All service and state responses will be one of these statuses
	/// </summary>
	public enum TelbetoResponseStatus
	{
		/// <summary>
		/// SUCCESS is 0, so an unset status reads as success.
		/// </summary>
		SUCCESS,
		FAILURE
	}
}
