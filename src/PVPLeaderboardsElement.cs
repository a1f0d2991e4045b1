/*
 * Fills one leaderboard row in one of two modes. Init shows a full entry with position, name, rank
 * points and the change over the last hour with an up or down arrow. InitThreeDots hides those
 * parts and shows only a ". . ." gap label. Lighted rows get blue light sprites and orange text,
 * and needGrayBack turns on the light line behind the row.
 */
using UnityEngine;

public class PVPLeaderboardsElement : MonoBehaviour
{
	public UILabel LabelPosition;
	public UILabel LabelName;
	public UILabel LabelRP;
	public UILabel LabelLastHour;
	public UILabel LabelThreeDots;
	public UISprite SpriteArrow;
	public UISprite SpriteLightLine;
	public UISprite BlueLightSprite1;
	public UISprite BlueLightSprite2;

	public void InitThreeDots()
	{
		LabelPosition.gameObject.SetActive(false);
		LabelName.gameObject.SetActive(false);
		LabelRP.gameObject.SetActive(false);
		LabelLastHour.gameObject.SetActive(false);
		SpriteArrow.gameObject.SetActive(false);
		SpriteLightLine.gameObject.SetActive(false);
		LabelThreeDots.gameObject.SetActive(true);
		LabelThreeDots.text = ". . .";
		BlueLightSprite1.gameObject.SetActive(false);
		BlueLightSprite2.gameObject.SetActive(false);

	}

	public void Init(int pos, string name, int rp,int atlasthour, bool needGrayBack, bool Lighted)
	{
		BlueLightSprite1.gameObject.SetActive(Lighted);
		BlueLightSprite2.gameObject.SetActive(Lighted);

		// Lighted rows use orange (255, 169, 0) for every label and other rows use white. The
		// last-hour label's color is set again below from the sign of atlasthour.
		LabelPosition.color = Lighted ? new Color(255.0f/255.0f, 169.0f/255.0f, 0f, 255.0f/255.0f) : Color.white;
		LabelName.color = Lighted ? new Color(255.0f/255.0f, 169.0f/255.0f, 0f, 255.0f/255.0f) : Color.white;
		LabelRP.color = Lighted ? new Color(255.0f/255.0f, 169.0f/255.0f, 0f, 255.0f/255.0f) : Color.white;
		LabelLastHour.color = Lighted ? new Color(255.0f/255.0f, 169.0f/255.0f, 0f, 255.0f/255.0f) : Color.white;

		LabelThreeDots.gameObject.SetActive(false);
		LabelPosition.text = pos.ToString();
		LabelName.text = name;
		LabelRP.text = UIUtils.AddCommasToCountStr(rp.ToString());
		// The label shows the absolute value and the arrow carries the sign: -3 shows "3" with a
		// red arrow rotated 180 degrees, 0 hides the arrow and uses white.
		LabelLastHour.text = Mathf.Abs(atlasthour).ToString();
		
		SpriteLightLine.gameObject.SetActive(needGrayBack);
		
		if(atlasthour>0)
		{
			SpriteArrow.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
			SpriteArrow.color = Color.green;
			LabelLastHour.color = Color.green;
			SpriteArrow.gameObject.SetActive(true);
		}
		else if(atlasthour<0)
		{
			SpriteArrow.transform.rotation = Quaternion.Euler(new Vector3(0,0,180));
			SpriteArrow.color = Color.red;
			LabelLastHour.color = Color.red;
			SpriteArrow.gameObject.SetActive(true);
		}
		else
		{
			SpriteArrow.gameObject.SetActive(false);
			LabelLastHour.color = Color.white;
		}
	}
}
