/*
 * Shows an offer's vehicle icon and a live countdown to the end of the offer. It calls a callback
 * once the offer is disabled or expired. Init must run before Update, which reads the stored offer
 * data every frame.
 */
using UnityEngine;
using System;

public class FTBBankPlate : MonoBehaviour 
{
	public UISprite BikeIcon;
	public UILabel TimerLabel;
	
	private System.Action _onTimerFinishedAction;

	private FTBOfferData _ftbData;
	
	public UIEventListener GetEventListener()
	{
		return gameObject.GetComponent<UIEventListener>();
	}
	
	public void Init ( FTBOfferData ftbData, Action onTimerFinishedAction)
	{
		_ftbData = ftbData;
		_onTimerFinishedAction = onTimerFinishedAction;
		BikeIcon.spriteName = _ftbData.vehicle.icon;
	}
	
	void Update()
	{
		TimeSpan timeLeft = _ftbData.offerEndTime - Env.playTime.UtcNow;
		
		// When this holds, the label is left unchanged and the callback runs again on each later
		// frame while the component keeps updating.
		if(!FTBOfferData.CheckFTBOfferEnable() || timeLeft.TotalMilliseconds < 0)
		{
			_onTimerFinishedAction();
			return;
		}
		
		string offerTimeLeft = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer", "Offer end's in:\n{0}");
		offerTimeLeft = string.Format(offerTimeLeft, UIUtils.TimeSpanToString(timeLeft));
		TimerLabel.text = offerTimeLeft;
	}
}
