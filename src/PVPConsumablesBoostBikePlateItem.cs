/*
 * Drives one card for a bike boost slot. Init shows an occupied slot with fixed sample content and
 * a 20-minute countdown that turns the card back to empty when it finishes, while InitByEmpty
 * shows the greyed empty slot. Clicks call whichever action the last Init call stored.
 */
using Zenmetor.Localization;
using UnityEngine;

using LocalizationStrings = Zenmetor.Localization.Strings;

public class PVPConsumablesBoostBikePlateItem : MonoBehaviour
{
    public GameObject UpperPart;
    public SelfCountdownLabel TimeLabel;
    public UISprite ImageSlot;
    public UISprite BackGlow;
    public UITexture BikeImage;
    public UILabel Caption;
    public UILabel Text;

    private System.Action _OnClickAction;

    private void Awake()
    { 
        gameObject.GetComponent<UIEventListener>().onClick = OnClick;
    }

    private void OnClick(GameObject go)
    {
        if (null != _OnClickAction) { _OnClickAction(); }
    }

    public void Init(System.Action OnClickAction)
    {
        _OnClickAction = OnClickAction;

        //TEST STUB
        Color backColor = Color.cyan;
        string caption = "MEGABOOST";
        string text = "BOOST ALL PARAMETERS FOREVER!";
        // The countdown ends 20 minutes after the current game time; the finish action below then
        // empties the slot and keeps the same click action.
        System.DateTime time = Env.playTime.UtcNow.AddMinutes(20);
        //TEST STUB

        UpperPart.gameObject.SetActive(true);
        BackGlow.gameObject.SetActive(false);
        SetBikeImage("CarModels/Photos/bike_alpha", false); 

        Caption.text = caption;
        Text.text = text;

        TimeLabel.Show(time);
        TimeLabel.OnFinishAction = () => 
        {
            InitByEmpty(_OnClickAction);
        };

        ImageSlot.color = backColor;
    }

    public void InitByEmpty(System.Action OnClickAction)
    {
        _OnClickAction = OnClickAction;

        UpperPart.gameObject.SetActive(false);
        BackGlow.gameObject.SetActive(true);
        SetBikeImage("CarModels/Photos/bike_alpha", true); 

        Caption.text = LocalizationStrings.GetParticularString("PVP consumables screen", "EMPTY");
        Text.text = LocalizationStrings.GetParticularString("PVP consumables screen", "Tap here to equip an enhancement");

        ImageSlot.color = Color.white;
    }

    private void SetBikeImage(string imagePath, bool isLocked)
    {
        Texture2D bikeIcon = Resources.Load(imagePath) as Texture2D;
        // Instantiating the material gives this image its own copy, so setting its texture and
        // gray value leaves other users of the original unchanged; each call makes a new copy.
        Material matBike = Instantiate(BikeImage.material) as Material;
        BikeImage.material = matBike;
        matBike.SetTexture("_MainTex", bikeIcon);
        matBike.SetFloat("_BrightValue", 1.0f);
        // A gray value of 1 gives the locked empty look, and 0 is used for an occupied slot.
        matBike.SetFloat("_GrayValue", isLocked ? 1.0f : 0.0f);
	}	
}
