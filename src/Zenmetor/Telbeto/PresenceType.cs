namespace zenmetor.Telbeto
{
	/// <summary>
	/// Represents presence type for GroupMember entries
	/// </summary>
	public enum PresenceType
	{
		/// <summary>
		/// ONLINE is 0 and the default, and EITHER is 2.
		/// </summary>
		ONLINE,
		OFFLINE,
		EITHER
	}
}
