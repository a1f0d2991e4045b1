namespace Game
{
	/// <summary>
	/// Thresholds in the comments: 0 is NonPayer, 1 to 98 is Payer, 99 and up is Whale.
	/// </summary>
	public enum PayerType
	{
		NonPayer, 	// Payamount.count == 0
		Payer, 		// Payamount.count > 0 && payamount.count < 99
		Whale 		// Payamount.count >= 99
	}
}
