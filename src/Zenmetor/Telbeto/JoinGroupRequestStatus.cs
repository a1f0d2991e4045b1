namespace zenmetor.Telbeto
{
	/// <summary>
	/// PENDING is 0 and is the default value.
	/// </summary>
	public enum JoinGroupRequestStatus 
	{
		PENDING,	///< Pending
		ACCEPTED,	///< Accepted
		REJECTED,	///< Rejected
		ERROR       ///< Error
	}
}
