/*
 * Blends one energy cell between off, lit and red. Update moves two 0..1 states toward their
 * targets at 4 per second, a full switch in 0.25 s. It repaints the cell and glow only when either
 * state changed, with a glow and size pulse peaking halfway through switching.
 */
using UnityEngine;

public class EnergyCell : MonoBehaviour {
	public int EnabledCellsCount = 5;
	public int CritEnabledCellsCount = 4;
	
	public int OwnOrderNum = 3;
	public UISprite CellSprite;
	public UISprite GlowSprite;
	
	public Color TurnedOffColor;
	public Color TurnedOnColor;
	public Color RedColor;

	/// <summary>
	/// Starting at -1 makes the first clamped value differ, so the first Update always repaints.
	/// </summary>
	private float _enableSwitchState = -1f;
	private float _colorSwitchState = -1f;
	private float _changeEnableSpeed = 4f;
	private float _changeColorSpeed = 4f;
	private Vector3 DefSpriteScale;

    private void Start()
    {
		GlowSprite.transform.localScale = 2.5f * GlowSprite.transform.localScale;
		DefSpriteScale = CellSprite.transform.localScale;
    }
	
	private void Update () {

		// With EnabledCellsCount 5, a cell with OwnOrderNum 3 is lit and one with 5 is not.
		bool buff = OwnOrderNum < EnabledCellsCount;
		float newEnableSwitchState = Mathf.Clamp01(_enableSwitchState + (buff ? _changeEnableSpeed * Time.deltaTime : -_changeEnableSpeed * Time.deltaTime));

		// Lit cells shift to red once EnabledCellsCount falls to CritEnabledCellsCount or below.
		float newColorSwitchState = Mathf.Clamp01(_colorSwitchState + (EnabledCellsCount <= CritEnabledCellsCount ? _changeColorSpeed * Time.deltaTime : -_changeColorSpeed * Time.deltaTime));

		if (!Mathf.Approximately(newEnableSwitchState, _enableSwitchState) || !Mathf.Approximately(newColorSwitchState, _colorSwitchState))
		{
			_enableSwitchState = newEnableSwitchState;
			_colorSwitchState = newColorSwitchState;

			Color lightColor = TurnedOnColor * (1 - _colorSwitchState) + RedColor * _colorSwitchState;
			Color newColor = TurnedOffColor * (1 - _enableSwitchState) + lightColor * _enableSwitchState;

			CellSprite.color = newColor;
			// Peaks at 1 when the enable state is 0.5 and is 0 at both ends, e.g. 0.25 gives 0.5
			// and a 1.5x cell scale.
			float scaleBuff = Mathf.Min(_enableSwitchState * 2f, 2f - _enableSwitchState * 2f);
			// A fully lit red cell keeps its glow at 0.7 of the light colour once the pulse ends.
			GlowSprite.color = lightColor * (scaleBuff + _colorSwitchState * _enableSwitchState * 0.7f);
			CellSprite.transform.localScale = DefSpriteScale * (1f + scaleBuff);
		}
	}
}
