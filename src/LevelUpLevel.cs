/*
 * Shows Level as one or two digit sprites named by the digit, and the caller sets Level before
 * Init. For 7, only Sprite2 shows, centred; for 42, "4" sits at x -70 and "2" at x 70.
 */
using UnityEngine;

public class LevelUpLevel : MonoBehaviour
{
	public UISprite Sprite1;
	public UISprite Sprite2;
	
	public int Level = 0;
	
	public void Init()
	{
		int Dec = Level / 10;
		int Ed = Level - Dec * 10;
		
		if (Dec > 9)
		{
			Dec = 9;	
		}
		
		if (Dec == 0)
		{
			Sprite1.gameObject.SetActive(false);
			Sprite2.transform.localPosition = Vector3.zero;
			Sprite2.spriteName = Ed.ToString();
		}
		else
		{
			Sprite1.gameObject.SetActive(true);
			Sprite1.transform.localPosition = new Vector3(-70, 0, 0);
			Sprite2.gameObject.SetActive(true);
			Sprite2.transform.localPosition = new Vector3(70, 0, 0);
			Sprite1.spriteName = Dec.ToString();
			Sprite2.spriteName = Ed.ToString();
		}

	}
}
