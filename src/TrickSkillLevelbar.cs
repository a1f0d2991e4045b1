/*
 * Draws a five-step level bar by toggling each step's on and off sprite pair. Update clamps Level
 * to 0..5 and redraws only when it changes, while Awake starts everything off to match _oldLevel's
 * initial 0. For level 3, steps 1 to 3 show on and steps 4 and 5 show off.
 */
using UnityEngine;

public class TrickSkillLevelbar:MonoBehaviour
{
	public UISprite Level1TurnedOn;
	public UISprite Level1TurnedOff;
	public UISprite Level2TurnedOn;
	public UISprite Level2TurnedOff;
	public UISprite Level3TurnedOn;
	public UISprite Level3TurnedOff;
	public UISprite Level4TurnedOn;
	public UISprite Level4TurnedOff;
	public UISprite Level5TurnedOn;
	public UISprite Level5TurnedOff;
	
	public int Level = 0;
	
	int _oldLevel = 0;
	
	void Awake()
	{
		ResetSprites( 0 );
	}
	void Update()
	{
		Level = Mathf.Clamp(Level, 0, 5);
		if ( _oldLevel != Level)
		{
			_oldLevel = Level;
			ResetSprites( Level );
		}
	}
	void ResetSprites(int level)
	{
		ResetSpritesPair ( Level1TurnedOn, Level1TurnedOff, level >= 1 );
		ResetSpritesPair ( Level2TurnedOn, Level2TurnedOff, level >= 2 );
		ResetSpritesPair ( Level3TurnedOn, Level3TurnedOff, level >= 3 );
		ResetSpritesPair ( Level4TurnedOn, Level4TurnedOff, level >= 4 );
		ResetSpritesPair ( Level5TurnedOn, Level5TurnedOff, level >= 5 );
	}
	void ResetSpritesPair( UISprite onSprite, UISprite offSprite, bool isTurnedOn)
	{
		onSprite.gameObject.SetActive ( isTurnedOn );
		offSprite.gameObject.SetActive ( !isTurnedOn );
	}
}
