/*
 * Win or lose banner shown before the result screen. Start sets the player's nickname and a green
 * win or red lose text, glow and lines, based on PostGameplayManager.ResultData. Nothing else
 * happens while its animation plays. Once the animation stops, either by ending or because a tap
 * stopped it, Update hides this object and activates the post-gameplay screen object.
 */
using UnityEngine;
using Zenmetor.Localization;

public class YouWinPart : MonoBehaviour
{
    public UILabel YouWinLoseText;
    public UILabel PlayerNameText;

    public UISprite GlowSprite;
    
    public UISprite TopLine;
    public UISprite BottomLine;

    public BoxCollider FullScreenCollider;

    public GameObject PostGameplayScreenObject;

    public Animation OwnAnimation;

    void Awake()
    {
        FullScreenCollider.gameObject.GetComponent<ButtonHelper>().SetOnTapDelegate(OnTap);
    }

	// Use this for initialization
	void Start ()
    {
        PlayerNameText.text = Env.play.info.GetNickname();

        Color clr;
        if (PostGameplayManager.ResultData.playerWin)
        {
            YouWinLoseText.text = Strings.GetParticularString("Postgameplay result", "YOU WIN");
            clr = new Color(0.0f, 1.0f, 0.0f, 1.0f);
        }
        else
        {
            YouWinLoseText.text = Strings.GetParticularString("Postgameplay result", "YOU LOSE");
            clr = new Color(1.0f, 0.0f, 0.0f, 1.0f);
        }

        YouWinLoseText.color = clr;
        GlowSprite.color = clr;

        TopLine.color = clr;
        BottomLine.color = clr;
    }

    void OnTap()
    {
        OwnAnimation.Stop();
    }

	// Update is called once per frame
	void Update ()
    {
        // This check runs every frame, so a tap takes effect on the next Update.
        if (OwnAnimation.isPlaying)
            return;

        Finish();
    }

    void Finish()
    {
        gameObject.SetActive(false);
        PostGameplayScreenObject.SetActive(true);
    }
}
