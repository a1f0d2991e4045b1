namespace Game
{
	public enum Solvency
	{
		/// <summary>
		/// Only Solvent allows payment; the others name the missing currency.
		/// </summary>
		Solvent, // can pay amount
		/// <summary>
		/// Not enough soft currency.
		/// </summary>
		NotEnoughSC,
		/// <summary>
		/// Not enough hard currency.
		/// </summary>
		NotEnoughHC
	}
}
