/*
 * Shows a vehicle's tier and rounded rating. UpdateByCar rewrites the tier label and color only
 * when the tier changes, and the rating label only when the rounded rating changes. The starting
 * value of -1 forces the first update. A rating change made while the upgrades screen is shown
 * starts a short pulse, which Update plays: the label turns toward green and grows toward 1.3
 * times its size, then returns.
 */
using UnityEngine;

public class TierNumAndCarQualityPlate : MonoBehaviour
{
	private const float ANIMATE_SPEED = 1.5f;
    public UILabel TierNumLabel;
    public UILabel CarQualityLabel;
    public UISprite TierNameBackground;
	
	private int _tier = -1;
	private int _rating = -1;

	private bool _useLongTierName;
	
	private Transform _labelTransform;
	private Vector3 _defScale;

	private float? animateState;

	void Awake()
	{
		_labelTransform = CarQualityLabel.transform;
		_defScale = _labelTransform.localScale;
		animateState = null;
	}

    public void UpdateByCar(Game.VehicleState vState)
    {
        if (this._tier != vState.vehicle.tier)
        {
            this._tier = vState.vehicle.tier;
            TierNumLabel.text = UIUtils.GetTierName(_tier, _useLongTierName);
            TierNameBackground.color = UIUtils.GetTierColor(_tier);
        }

        Game.VehicleStats stats = Env.play.info.GetVehicleStats(vState, Game.StatsContext.UI);
		int rate = Mathf.RoundToInt(stats.Rating);
        if (_rating != rate)
        {
            _rating = rate;
            CarQualityLabel.text = _rating.ToString();
            // The pulse starts only when the GUI is up and the upgrades screen is shown; other
            // rating changes just update the text.
            if (UIManager.IsOnGUI() && UIManager.GUIManager.UpgradesScreen.IsShown)
                animateState = 0.0f;
        }
	}

	void Update()
	{
        if (animateState == null)
            return;

		animateState += Time.deltaTime * ANIMATE_SPEED;
		// Because sin(πs) rises from 0 to 1 and falls back, the effect peaks halfway through. It
		// lasts 1/1.5 ≈ 0.67 s, and at the peak the color is 0.9 green and the scale is 1.3 times
		// the default.
		float _t = Mathf.Sin(Mathf.Clamp01(animateState.Value) * Mathf.PI);

		CarQualityLabel.color = Color.black *(1.0f - _t) + Color.green *_t* 0.9f;
		_labelTransform.localScale = _defScale * (1.0f - _t) + _defScale * _t * 1.3f;
		
		// Setting the state back to null stops the animation until the next rating change. The
		// final frame has t = sin(π) ≈ 0, which restores black and the default scale.
		if (animateState.Value >= 1.0f)
			animateState = null;
	}
}
