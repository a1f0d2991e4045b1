/*
 * A bottom-bar button whose glow sprites fade in and out in steps of 0.4 per frame, following the
 * press state when AutoFadeOut is set and the Selected flag otherwise. The text color moves from
 * GrayColor toward white as the glow rises. Locked dims the gray sprite and the description and
 * turns off selfEnabled, after ButtonHelper's own update has run.
 */
using UnityEngine;

public class UIBottomButton : ButtonHelper 
{
    private const float GLOW_SPEED = 0.4f;
	public bool			AutoFadeOut;
	public UILabel		TextLabel;
	
	public bool			Selected;
    public UISprite[]	GlowSprites;
    public  string      Tag;	
	
    private float   	_glowStep;

	public UISprite	GraySprite;
	public Color	GrayColor;
	public bool		Locked;
	private bool?	_oldLocked	= null;

    public UILabel DescriptionTextLabel;
	
	private void UpdateForLocked()
	{
		// Recolors only when Locked has changed since the last call; locked parts are dimmed to
		// 0.4 on each color channel.
		if ( null != _oldLocked && _oldLocked.Value == Locked ) return;
		
		_oldLocked = Locked;
		
		if ( null != GraySprite )
			GraySprite.color = Locked ? new Color( GLOW_SPEED, GLOW_SPEED, GLOW_SPEED, 1 ) : Color.white;
		if ( null!= DescriptionTextLabel )
			DescriptionTextLabel.color = Locked ? new Color( GLOW_SPEED, GLOW_SPEED, GLOW_SPEED, 1 ) : Color.white;	
	}

    void Awake()
    {
    	OnAwake();
        // Starts below the clamped range, so the first Update always sees a change and sets up the
        // sprites.
        _glowStep = -0.1f;
    }

    // Update is called once per frame
    protected override void Update()
    {
		UpdateForLocked();
    	
    	base.Update();
		
		selfEnabled = !Locked;
		
        float newGlowStep = _glowStep;
        if ( AutoFadeOut )
        {
            if ( IsPressed )
            {
                newGlowStep += GLOW_SPEED;
            }
            else
            {
                newGlowStep -= GLOW_SPEED;
            }	
        }
		else
		{
			if ( Selected ) 
			{
				newGlowStep += GLOW_SPEED;
			}
			else
			{
				newGlowStep -= GLOW_SPEED;
			}	
		}
        // Example: from 0, a held press gives 0.4, 0.8 and then 1.0; a release steps back down to
        // 0.
        newGlowStep = Mathf.Clamp01( newGlowStep );

        if ( !Mathf.Approximately( _glowStep, newGlowStep ) )
        {
            _glowStep = newGlowStep;
			
			// Glow sprites are deactivated once fully faded out, and the gray sprite is hidden
			// only at full glow.
			bool turnOn = !Mathf.Approximately( _glowStep, 0.0f );
			
            for ( int index = 0; index < GlowSprites.Length; ++index )
            {
                GlowSprites[index].color = new Color( GlowSprites[index].color.r, 
                                                      GlowSprites[index].color.g, 
                                                      GlowSprites[index].color.b, 
                                                      _glowStep );
				
				if ( GlowSprites[index].gameObject.activeSelf != turnOn ) 
				{
					GlowSprites[index].gameObject.SetActive( turnOn );
				}
            }
			
			if ( null != TextLabel )
			{
				TextLabel.color = GrayColor * (1 - _glowStep) + Color.white * _glowStep;
			}
			
            if ( null != GraySprite )
            {
                bool enable = !Mathf.Approximately( _glowStep, 1.0f );
                
                if ( GraySprite.gameObject.activeSelf != enable )
                {
                    GraySprite.gameObject.SetActive( enable );
                }
            }
        }
    }
}
