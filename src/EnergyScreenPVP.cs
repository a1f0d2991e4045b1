/*
 * PVP energy panel, refreshed every frame. It draws the energy as three bars, shows a countdown
 * until energy reaches the cap, and shows go-race only at the cap with no callback pending. When
 * created by RefillEnergy with a callback, it closes its box and runs the callback once energy
 * reaches NeededCount. DrawBars repaints only when the value changes, tracked through _oldValue.
 */
using UnityEngine;
using Zenmetor.Localization;
using Game;

public class EnergyScreenPVP : MonoBehaviour
{
    public ButtonHelper GoRaceButton;

    public ButtonHelper BuyButton;
    public UILabel BuyButtonCaption;

    public UISprite Bar1Sprite;
    public UISprite Bar2Sprite;
    public UISprite Bar3Sprite;

    public UILabel Description;
    public UILabel NotEnoughLabel;
    Resource _resCaps;
    public System.Action OnEnoughAction = null;
    public int NeededCount = 0;
    public MessageBox OwnMBox = null;


    void Start()
    {
        // Both buttons start hidden. From the first Update on, the go-race button is shown or
        // hidden according to the energy.
        BuyButton.gameObject.SetActive(false);
        GoRaceButton.gameObject.SetActive(false);

        GoRaceButton.SetFlowType(Game.UIElement.PVP_GO_RACE_BTN);
        GoRaceButton.SetOnClickDelegate(OnGoRaceClick);
        BuyButton.SetOnClickDelegate(OnBuyPVPEnergyClick);
        BuyButtonCaption.text = Env.play.info.GetResourceRefillCost(ResourceType.PVPEnergy).HC.ToString();

        _resCaps = Env.play.info.GetResourcesCaps();

        NotEnoughLabel.gameObject.SetActive(0 != NeededCount);
    }

    bool IsGoRaceButtonAvail()
    {
        if (!UIManager.IsOnGUI()) return true;

        if (GUIManager.Instance.EnergyScreen.IsShown)
        {
            GUIScreen prevScreen = GUIManager.Instance.GetCurrentBackwardScreen();

            if (GUIManager.Instance.PVPOpponentScreen == prevScreen)
                return false;
        }

        return true;
    }

    void Update()
    {
        Resource info = Env.play.info.GetResources();

        int energy = info.pvpEnergy;

        DrawBars(energy);

        // Go-race appears only when three conditions hold together: energy is at the cap, no
        // callback is pending, and the availability check passes.
        GoRaceButton.gameObject.SetActive((energy == _resCaps.pvpEnergy) && (null == OnEnoughAction) && IsGoRaceButtonAvail());

        // As in the PVE panel, full means exactly at the cap; otherwise the countdown to the next
        // delivery is shown.
        if (energy == _resCaps.pvpEnergy)
        {
            Description.text = Strings.GetParticularString("PVP_ENERGY_REFILL_SCREEN", "YOUR PVP ENERGY IS FULL");
        }
        else
        {
            ResourceDelivery resDelivery = Env.play.info.GetPVPEnergyDelivery();
            string remainTime = UIUtils.TimeSpanToString(resDelivery.durableToBeFinished - Env.playTime.UtcNow);

            string templ = Strings.GetParticularString("PVP_ENERGY_REFILL_SCREEN", "NEXT IN: {0}");
            templ = string.Format(templ, remainTime);

            Description.text = templ;
        }

        // The box is closed and the callback cleared before the call, so the callback runs once.
        if (null != OnEnoughAction)
        {
            if (Env.play.info.GetResources().pvpEnergy >= NeededCount)
            {
                OwnMBox.Close();
                System.Action action = OnEnoughAction;
                OnEnoughAction = null;
                action();
            }
        }
    }

    /// <summary>
    /// When a GUIManager exists, a throttle lock shows a message instead of opening the PVP main
    /// screen. Without a GUIManager, the click only closes the owning box.
    /// </summary>
    void OnGoRaceClick()
    {
        if (null != GUIManager.Instance)
        {
            if (Env.play.info.IsPVPLockedByThrottle())
            {
                UIMessages.CreatePVPIsTemporaryLockedMessage();
            }
            else
            {
				GUIManager.Instance.PVPMainScreen.Show();				
            }
        }
        else
        {
            OwnMBox.Close();
        }
    }

    /// <summary>
    /// Same confirmation flow as the PVE panel, using the PVP refill price read at click time.
    /// </summary>
    void OnBuyPVPEnergyClick()
    {
        Paycount cost = Env.play.info.GetResourceRefillCost(ResourceType.PVPEnergy);

        if (BankDialog.CreateDialogIfNeedForPurchasing(cost.HC, 0, null)) return;

        UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Purchase PVP energy confirmation question text", "DO YOU REALLY WANT PURCHASE PVP ENERGY FOR"),
                                              Strings.GetParticularString("Purchase PVP energy confirmation question caption", "CONFIRM PURCHASE PVP ENERGY CAPTION"),
                                              cost.HC,
                                              true,
                                              DoBuyPVP,
                                              null); 
    }

    /// <summary>
    /// The last drawn value. Null means nothing has been drawn yet, so the first call always
    /// paints.
    /// </summary>
    int? _oldValue;
    void DrawBars(int newValue)
    {
        if ((_oldValue != null) && (_oldValue.Value == newValue))
            return;           
        
        _oldValue = newValue;
        // 0 makes all three bars transparent, 1 shows a single red bar, and 2 or 3 light that many
        // bars blue. Other values leave the colours unchanged but are still recorded in _oldValue.
        switch (newValue)
        {
            case 0:
                {
                    Bar1Sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    Bar2Sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    Bar3Sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    break;
                }
            case 1:
                {
                    Bar1Sprite.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                    Bar2Sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    Bar3Sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    break;
                }
            case 2:
                {
                    Bar1Sprite.color = new Color(0.0f, 0.6f, 1.0f, 1.0f);
                    Bar2Sprite.color = new Color(0.0f, 0.6f, 1.0f, 1.0f);
                    Bar3Sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    break;
                }
            case 3:
                {
                    Bar1Sprite.color = new Color(0.0f, 0.6f, 1.0f, 1.0f);
                    Bar2Sprite.color = new Color(0.0f, 0.6f, 1.0f, 1.0f);
                    Bar3Sprite.color = new Color(0.0f, 0.6f, 1.0f, 1.0f);
                    break;
                } 
        }
    }

    /// <summary>
    /// Runs only from the confirmation dialog's accept callback.
    /// </summary>
    void DoBuyPVP()
    {
        Env.play.PurchaseResourceRefill(ResourceType.PVPEnergy);
    }
}
