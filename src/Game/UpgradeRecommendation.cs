namespace Game
{
// i. Can buy 2 upgrades (not events) =  message: "What to upgrade first?">>VP+Boost 
// ii. Can purchase recommended upgrade = messsage: "Let me help you to upgrade >> Accept"
// iii. Cannot purchase recommended upgrade: messsage: "One step closer to next level >> recommended upgrade" ->> popup advise watch ads, play drive and win races
// iv. Buying recommended is in progress - after 2 seconds - auto accept recommendation
// v. Reminder. Cannot purchase recommended upgrade: Tap mechanic if you need to purchase upgrade but money is not enough
public class UpgradeRecommendation
{
	/// <summary>
	/// One value per case described above the class. The order of the cases matches that list.
	/// </summary>
	public enum Scenario
	{
		CanBuyTwo, //(not events) =  message: "What to upgrade first?">>VP+Boost 
		CanBuyRecommended, //messsage: "Let me help you to upgrade >> Accept"
		CannotBuyRecommended, //messsage: "One step closer to next level >> recommended upgrade" ->> popup advise watch ads, play drive and win races 
		BuyingRecommended, //Buying recommended is in progress - after 2 seconds - auto accept recommendation
		Reminder //Tap mechanic if you need to purchase upgrade but money is not enough
	}

	/// <summary>
	/// Selects which message and flow apply. recommendationMessage holds the text to show.
	/// </summary>
	public Scenario scenario;
	public VehiclePart recommendedPart;
	public string recommendationMessage;
}

}
