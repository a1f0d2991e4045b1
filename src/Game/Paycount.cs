namespace Game 
{
	//GEMS and COLLECTIBLES
	//A struct which defines how much collectible balance needed to purchase some item
	public struct Paycount
	{
		public int SC;
		public int HC;
		
		public bool IsNegative()
		{
			// Non-short-circuit |, but with bools the result equals ||. For example, SC = -1 and
			// HC = 5 gives true.
			return SC < 0 | HC < 0;
		}
		
		/// <summary>
		/// Component-wise. {SC 5, HC 2} - {SC 10, HC 0} = {-5, 2}, which callers can detect with
		/// IsNegative. Overflow wraps, since the arithmetic is unchecked.
		/// </summary>
		public static Paycount operator -(Paycount r1, Paycount r2)
		{
			var r = new Paycount();
			r.SC = r1.SC - r2.SC;
			r.HC = r1.HC - r2.HC;
			return r;
		}  
		
		/// <summary>
		/// Component-wise sum. Overflow wraps, since the arithmetic is unchecked.
		/// </summary>
		public static Paycount operator +(Paycount r1, Paycount r2)
		{
			var r = new Paycount();
			r.SC = r1.SC + r2.SC;
			r.HC = r1.HC + r2.HC;
			return r;
		}
	}
}
