/*
 * Shows an icon, caption and text, then closes its owning message box after three seconds of frame
 * time. Init must run before the first Update, because Update starts the countdown from the value
 * Init sets.
 */
using UnityEngine;

public class AchieveContent : MonoBehaviour 
{
	public UISprite Icon;
	public UILabel Caption;
	public UILabel Text;
	
	private const float TOTAL_LIFETIME = 3.0f;
	private float _lifeTime;
	
	private MessageBox _ownMBox;
	
	public void Init( string iconSpriteName, string caption, string text, MessageBox ownMBox )
	{
		Icon.spriteName = iconSpriteName;
		Caption.text = caption;
		Text.text = text;
		_ownMBox = ownMBox;
		_lifeTime = TOTAL_LIFETIME;
	}
	
	
	void Update()
	{
		_lifeTime -= Time.deltaTime;
		if( _lifeTime <= 0 )
			_ownMBox.Close();
	}
}
