/*
 * Carries a resolved offer (vehicle, customization, end time) along with static checks for whether
 * an offer is available.
 */
using System;

public class FTBOfferData
{
	public Game.VehicleRef vehicle;
	public Game.CustomizationRef customization;
	public DateTime offerEndTime;
	
	public static bool IsFTBOfferEnabled()
	{
		return Env.play.GetExclusion<Game_FTBODisable>() == null;
	}
	
	public static bool CheckFTBOfferEnable()
	{
		// Unlike IsFTBOfferEnabled, this also requires the play state to be loaded and an offer to
		// exist.
		return IsFTBOfferEnabled() && (Env.flags.Has(EnvFlags.PlayStateLoaded) && Env.play.info.GetFTBOffer() != null);
	}
	
	/// <summary>
	/// Returns null when the offer is excluded or absent. Otherwise it resolves the offer's
	/// references against the play reference data.
	/// </summary>
	public static FTBOfferData CheckFTBOffer()
	{
		if (!IsFTBOfferEnabled())
		{
			return null;
		}
		Game.FTBOffer ftbOffer = Env.play.info.GetFTBOffer();
		if (ftbOffer == null)
		{
			return null;
		}
		return new FTBOfferData()
		{
			vehicle = ftbOffer.Vehicle( Env.play.reference ),
			customization = ftbOffer.Customization( Env.play.reference ),
			offerEndTime = ftbOffer.durableToBeFinished
		};
	}
}
