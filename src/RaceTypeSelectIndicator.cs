/*
 * Animates a marker's selection highlight. When IsSelected changes, the sprites are switched on at
 * zero alpha, or switched off with the animation reset. While selected, the centre fades in and
 * two rings grow and fade over and over, half a cycle apart. CenterSprite is optional, but both
 * rings are required.
 */
using UnityEngine;

public class RaceTypeSelectIndicator : MonoBehaviour {
	public UISprite CenterSprite;
	public UISprite Ring1Sprite;
	public UISprite Ring2Sprite;
	public bool IsSelected;

	/// <summary>
	/// Null until the first Update, so the first frame always applies the current state.
	/// </summary>
	private bool? 	_wasSelected 	= null;
	private float 	_ringSize 		= 0f;
	private	float 	_alpha			= 0f;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(null == _wasSelected || _wasSelected.Value != IsSelected) {
			_wasSelected 	= IsSelected;
			if(IsSelected) {
				if(null != CenterSprite)
					CenterSprite.gameObject.SetActive(true);
				Ring1Sprite.gameObject.SetActive(true);
				Ring2Sprite.gameObject.SetActive(true);
				if(null != CenterSprite)
					CenterSprite.color 	= new Color(1f, 1f, 1f, 0f); 
				Ring1Sprite.color 		= new Color(1f, 1f, 1f, 0f); 
				Ring2Sprite.color 		= new Color(1f, 1f, 1f, 0f); 
			}
			else {
				if(null != CenterSprite)
					CenterSprite.gameObject.SetActive(false);
				Ring1Sprite.gameObject.SetActive(false);
				Ring2Sprite.gameObject.SetActive(false);
				_ringSize				= 0f;
				_alpha					= 0f;
			}
		}
		if(IsSelected)  {
			// With the 0.6 scale a ring cycle lasts about 1.67 s, and the centre alpha rises at
			// 1.2 per second, so it is fully opaque after about 0.83 s.
			float  dt 	= Time.deltaTime * 0.6f;
			_alpha 		= Mathf.Clamp01(_alpha + dt * 2f);
			if(null != CenterSprite)
				CenterSprite.color	= new Color(1f, 1f, 1f, _alpha); 
			_ringSize 	+= dt;
			// Keeps only the fractional part, so the size wraps within [0,1). The second ring is
			// offset by half: for example, a size of 0.7 gives r1 = 0.2.
			int 		intPart	= (int)_ringSize;
			_ringSize -= intPart;
			float  		r1		= _ringSize + 0.5f;
			int			intPart2= (int)r1;
			r1 -= intPart2;
			// Alpha is sqrt(1 - size) and scale is 300 × (size + 0.01). For example, size 0.75
			// gives alpha 0.5 and scale 228.
			Ring1Sprite.color		= new Color(1f, 1f, 1f, Mathf.Sqrt(1f - _ringSize)); 
			Ring1Sprite.transform.localScale = Vector3.one * 300 * (_ringSize + 0.01f);
			Ring2Sprite.color		= new Color(1f, 1f, 1f, Mathf.Sqrt(1f - r1)); 
			Ring2Sprite.transform.localScale = Vector3.one * 300 * (r1 + 0.01f);
		}
	}
}
