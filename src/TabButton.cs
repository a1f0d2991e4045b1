/*
 * A tab button that hands its click action to ButtonHelper; selection shows its light sprite and
 * turns its label white instead of gray.
 */
using UnityEngine;

public class TabButton : ButtonHelper
{
	public UILabel		Label;
	public UISprite		DarkSprite;
	public UISprite		LightSprite;
	
	public void Init( System.Action OnclickAction )
	{ 
		SetOnClickDelegate( OnclickAction );
	}
	public void SetSelect( bool IsSelected )
	{
		LightSprite.gameObject.SetActive( IsSelected );
		Label.color = IsSelected ? Color.white : Color.gray;
	}
	
    void Awake()
    {
		OnAwake();
	}
	
	protected override void Update()
	{
		base.Update();
	}
}
