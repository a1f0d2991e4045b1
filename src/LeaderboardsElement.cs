/*
 * One row of the leaderboard. It is either a filler row showing only ". . ." or a full row with
 * position, name, comma-formatted rank points and a last-hour change shown by an arrow. Init also
 * picks orange text with blue light sprites for the highlighted row and turns the gray background
 * line on or off.
 */
using UnityEngine;

public class LeaderboardsElement : MonoBehaviour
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
    }

    public void Init(int pos, string name, int rp, int atlasthour, bool needGrayBack, bool Lighted)
    {
        BlueLightSprite1.gameObject.SetActive(Lighted);
        BlueLightSprite2.gameObject.SetActive(Lighted);
        // Highlighted rows use orange (1, 0.66, 0) for all four labels; the change label's color
        // is then set again below.
        LabelPosition.color = Lighted ? new Color(1.0f, 0.66f, 0.0f) : Color.white;
        LabelName.color = Lighted ? new Color(1.0f, 0.66f, 0.0f) : Color.white;
        LabelRP.color = Lighted ? new Color(1.0f, 0.66f, 0.0f) : Color.white;
        LabelLastHour.color = Lighted ? new Color(1.0f, 0.66f, 0.0f) : Color.white;

        LabelThreeDots.gameObject.SetActive(false);
        LabelPosition.text = pos.ToString();
        LabelName.text = name;
        LabelRP.text = UIUtils.AddCommasToCountStr(rp.ToString());
        // The label shows only the size of the change; the sign is shown by the arrow. For
        // example, -3 shows "3" in red with the arrow turned 180 degrees.
        LabelLastHour.text = Mathf.Abs(atlasthour).ToString();

        SpriteLightLine.gameObject.SetActive(needGrayBack);

        // The green or red arrow color overrides the orange highlight on the change label. A
        // change of zero hides the arrow and sets the label to white even on a highlighted row.
        if (atlasthour > 0)
        {
            SpriteArrow.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
            SpriteArrow.color = Color.green;
            LabelLastHour.color = Color.green;
            SpriteArrow.gameObject.SetActive(true);
        }
        else if (atlasthour < 0)
        {
            SpriteArrow.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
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
