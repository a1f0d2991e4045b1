/*
 * Shows an opponent for a PVP race: InitDefault puts "..." placeholders and hides the quality
 * plate and boost stars while no opponent is known, and Init fills in the name, score, car
 * quality, bike icon and star counts.
 */
using Zenmetor.Localization;
using Game;
using UnityEngine;

[AnalysisExclude]
public class PVPOpponentPlate : MonoBehaviour {
	
	public UILabel NameLabel;
	
	public TierNumAndCarQualityPlate QualityPlate;
	
    public UISprite TrickBoostStar1;
    public UISprite TrickBoostStar2;
    public UISprite TrickBoostStar3;
    public UISprite BikeBoostStar1;
    public UISprite BikeBoostStar2;
	
	public UISprite BikeIcon;
	
	public UILabel ScoreLabel;

    public void InitDefault()
	{
		NameLabel.text = "...";

		QualityPlate.gameObject.SetActive(false);
		TrickBoostStar1.gameObject.SetActive(false);
		TrickBoostStar2.gameObject.SetActive(false);
		TrickBoostStar3.gameObject.SetActive(false);
		BikeBoostStar1.gameObject.SetActive(false);
		BikeBoostStar2.gameObject.SetActive(false);

		ScoreLabel.text = "...";
		
	}
	
	
	public void Init(string Name, int Score, VehicleState vState, int TricksSocketedItemsCount, int VehicleSocketedItemsCount)
	{
		NameLabel.text = Name;
		ScoreLabel.text = Score.ToString();
		
		QualityPlate.UpdateByCar(vState);
		
		QualityPlate.gameObject.SetActive(true);

        SetBikeBoostStars(VehicleSocketedItemsCount);
        SetTricksBoostStars(TricksSocketedItemsCount);
		
		// BikeIcon is optional and skipped when unassigned.
		if( null != BikeIcon )
			BikeIcon.spriteName = vState.vehicle.icon;
	}

    private void SetTricksBoostStars(int count)
    {
        // Stars light up by threshold: a count of 2 shows the first two, and any count of 3 or
        // more shows all three; bike stars stop at two.
        TrickBoostStar1.gameObject.SetActive(count > 0);
        TrickBoostStar2.gameObject.SetActive(count > 1);
        TrickBoostStar3.gameObject.SetActive(count > 2);
    }

    private void SetBikeBoostStars(int count)
    {
        BikeBoostStar1.gameObject.SetActive(count > 0);
        BikeBoostStar2.gameObject.SetActive(count > 1);
    }
	
}
