/*
 * Animates an XP bar. SetValues stores level, XP and the XP needed for the next level. Each Update
 * fills the bar toward the clamped XP at a capped rate and scales ValueLineSprite to match. While
 * the fill moves, an end sprite and glow fade in over about ten frames, and they fade out after it
 * stops.
 */
using UnityEngine;

public class ExperienceBar : MonoBehaviour {
	public UILabel LevelLabel;
	public int Level;
	public float CurrentXP = 10.0f;
	public float TotalXP = 100.0f;
	public UISlicedSprite BackgroundLineSprite;
	public float TotalLineLength;
	private float _totalLineXPosition;
	public UISlicedSprite ValueLineSprite;
	public UISlicedSprite ValueLineGlowSprite;
	public UISlicedSprite ValueLineEndSprite;
	private float ValueLineSpriteScaleX;
	
	private const float FillSpeed = 1f;
	
	public bool _inChangeProcess = false;
	
	private float _glowVector = 0f;
	private float _glowStage = 0f;

    private int _prevLevelValue = -1;
    private float _prevXPValue = -1f;
    private float _prevXPForNextLevelValue = -1f;
	
	private void Start() {
		_totalLineXPosition = BackgroundLineSprite.transform.localPosition.x;
		
		ValueLineEndSprite.color = new Color(1f, 1f, 1f, 0f);
		ValueLineGlowSprite.color = new Color(1f, 1f, 1f, 0f);
		
		ValueLineSpriteScaleX = ValueLineSprite.transform.localScale.x;	
	}
	
	public void SetValues(int LevelValue, int XPValue, int XPForNextLevelValue)
	{
		Level = LevelValue;
		CurrentXP = XPValue;
		TotalXP = XPForNextLevelValue;
	}
	
    /// <summary>
    /// Static, so every ExperienceBar shares it; once it equals the target, the rate cap is skipped
    /// and the change process ends.
    /// </summary>
    private static float _prevDispXPValue = -1f;
	private void Update()
	{
        if (_prevLevelValue != Level)
        {
            _prevLevelValue = Level;
            LevelLabel.text = Level.ToString();
        }

        float currentXP = CurrentXP;
        float totalXP = TotalXP;
       
        currentXP = Mathf.Clamp(currentXP, 0f, totalXP);

		if (!Mathf.Approximately(_prevXPValue, currentXP) || !Mathf.Approximately(_prevXPForNextLevelValue, totalXP))
		{
            // A new XP requirement, as after a level-up, restarts the fill from 0; so does XP
            // dropping below what is shown.
            if (_prevXPForNextLevelValue != totalXP)
            {
                _prevXPForNextLevelValue = totalXP;
                _prevXPValue = 0f;
            }

            if (_prevXPValue > currentXP)
            {
                _prevXPValue = 0f;
            }

			_inChangeProcess = true;
			
			float dif = currentXP - _prevXPValue;
            
            if (!Mathf.Approximately(_prevDispXPValue, currentXP))
            {
                // The cap is FillSpeed times the requirement per second, so a full bar takes about
                // one second whatever the total.
                float XPIncreaseSpeed = (FillSpeed * _prevXPForNextLevelValue) * Time.deltaTime;
                if (dif > XPIncreaseSpeed)
                {
                    dif = XPIncreaseSpeed;
                }
            }
            else
            {
                _inChangeProcess = false;
            }
            
			_prevXPValue += dif;
            
            _prevDispXPValue = _prevXPValue;

			// Width is proportional, e.g. TotalLineLength 300 and 50 of 100 XP gives a scale of
			// 150; below 0.001 the sprite is hidden.
			ValueLineSpriteScaleX = TotalLineLength * _prevXPValue / totalXP;
			
			if (ValueLineSpriteScaleX > 0.001f)
			{
				ValueLineSprite.transform.localScale = new Vector3 (ValueLineSpriteScaleX, ValueLineSprite.transform.localScale.y, ValueLineSprite.transform.localScale.z);
				ValueLineSprite.gameObject.SetActive(true);
			}
			else
			{
				ValueLineSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			_inChangeProcess = false;
		}
		
		// The glow steps 0.1 per frame, and fading out begins only once it has fully faded in.
		if (_inChangeProcess)
			_glowVector = 1f;
		
		if (!_inChangeProcess && _glowStage > 0.99f)
			_glowVector = -1f;
		
		if (Mathf.Abs(_glowVector) > 0.5f)
		{
			_glowStage += 0.1f * _glowVector;
			
			//finishing
			if (_glowVector < 0f && _glowStage < 0f)
			{
				_glowStage = 0f;
				_glowVector = 0f;
			}
			
			//starting
			if (_glowVector > 0f && _glowStage > 1f)
			{
				_glowStage = 1f;
				_glowVector = 0f;
			}
			
			ValueLineEndSprite.color = new Color (1f, 1f, 1f, _glowStage);
			ValueLineGlowSprite.color = new Color (1f, 1f, 1f, _glowStage);
			ValueLineGlowSprite.transform.localScale = new Vector3 (ValueLineSpriteScaleX + 65f, 80f, 1f);
			
			// Keeps the end sprite at the filled line's end.
			ValueLineEndSprite.transform.localPosition = new Vector3 (ValueLineSprite.transform.localPosition.x + ValueLineSpriteScaleX, ValueLineEndSprite.transform.localPosition.y, ValueLineEndSprite.transform.localPosition.z);
		}
	}
}
