namespace zenmetor.Telbeto
{
	/// <summary>
	/// ACTIVE is 0 and the default. CONSUMING sits between ACTIVE and CONSUMED.
	/// </summary>
	public enum CalendarEventState 
	{
		ACTIVE, 	/// Active 
		CONSUMING, 	/// Awaiting consumption verification
		CONSUMED 	/// Consumed
	}
}
