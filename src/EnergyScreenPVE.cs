/*
 * PVE energy panel, refreshed every frame. It shows current energy against the cap, and a buy
 * button and time to the next delivery when not full. When full it can show a go-race button. When
 * created by RefillEnergy with a callback, it closes its box and runs the callback once energy
 * reaches NeededCount.
 */
using UnityEngine;
using Zenmetor.Localization;
using Game;

public class EnergyScreenPVE : MonoBehaviour
{
    public ButtonHelper GoRaceButton;

    public ButtonHelper BuyButton;
    public UILabel BuyButtonCaption;

    public ProgressBar EnergyBar;
    public UILabel EnergyCount;
    public UILabel Description;
    public UILabel NotEnoughLabel;
    Resource _resCaps;

    public System.Action OnEnoughAction = null;
    public int NeededCount = 0;
    
    public MessageBox OwnMBox = null;

    /// <summary>
    /// The refill price on the caption is read once here, not per frame. The caps are cached for
    /// Update's bar and full checks.
    /// </summary>
    void Start()
    {
        GoRaceButton.SetOnClickDelegate(OnGoRaceClick);
        BuyButton.SetOnClickDelegate(OnBuyPVEEnergyClick);
        BuyButtonCaption.text = Env.play.info.GetResourceRefillCost(ResourceType.PVEEnergy).HC.ToString();

        _resCaps = Env.play.info.GetResourcesCaps();

        NotEnoughLabel.gameObject.SetActive(0 != NeededCount);
    }
    
    /// <summary>
    /// Outside the GUI the button is always allowed. On the energy screen, it is hidden when the
    /// screen that back would return to is the PVP opponent screen.
    /// </summary>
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

        int energy = info.pveEnergy;
        EnergyCount.text = energy.ToString();
        // The bar fraction is energy over cap, for example 3 of 10 gives 0.3.
        EnergyBar.Value = (float)energy / _resCaps.pveEnergy;
        // Counts as full only at exactly the cap.
        if (energy == _resCaps.pveEnergy)
        {
            BuyButton.gameObject.SetActive(false);
            GoRaceButton.gameObject.SetActive(IsGoRaceButtonAvail());
            Description.text = Strings.GetParticularString("PVE_ENERGY_REFILL_SCREEN", "YOUR PVE ENERGY IS FULL");
        }
        else
        {
            BuyButton.gameObject.SetActive(true);
            GoRaceButton.gameObject.SetActive(false);

            ResourceDelivery resDelivery = Env.play.info.GetPVEEnergyDelivery();
            // The countdown is the delivery's finish time minus the current play time, formatted
            // by TimeSpanToString.
            string remainTime = UIUtils.TimeSpanToString(resDelivery.durableToBeFinished - Env.playTime.UtcNow);

            string DescTemplate = Strings.GetParticularString("PVE_ENERGY_REFILL_SCREEN", "NEXT IN: {0}");
            DescTemplate = string.Format(DescTemplate, remainTime);

            Description.text = DescTemplate;
        }

        // The box is closed first, and the callback is cleared before it is invoked, so it runs
        // exactly once even if it triggers another Update.
        if (null != OnEnoughAction)
        {
            if (Env.play.info.GetResources().pveEnergy >= NeededCount)
            {
                OwnMBox.Close();
                System.Action action = OnEnoughAction;
                OnEnoughAction = null;
                action();
            }
        }
    }

    /// <summary>
    /// Does nothing while a callback is pending. In the GUI, the static flag is raised only for the
    /// duration of Show. Outside the GUI, the click just closes the owning box.
    /// </summary>
    void OnGoRaceClick()
    {
        if (null == OnEnoughAction)
        {
            if (UIManager.IsOnGUI())
            {
                RaceMapScreen.NeedToGoToCurrentBikeTierCity = true;
                GUIManager.Instance.RaceMapScreen.Show();
                RaceMapScreen.NeedToGoToCurrentBikeTierCity = false;
            }
            else
            {
                OwnMBox.Close();
            }
        }
    }

    /// <summary>
    /// The price is read again at click time. When CreateDialogIfNeedForPurchasing returns true, no
    /// confirmation is shown; otherwise DoBuyPVE runs on confirm.
    /// </summary>
    void OnBuyPVEEnergyClick()
    {
        Paycount cost = Env.play.info.GetResourceRefillCost(ResourceType.PVEEnergy);

        if (BankDialog.CreateDialogIfNeedForPurchasing(cost.HC, 0, null)) return;
        
        UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Purchase PVE energy confirmation question text", "DO YOU REALLY WANT PURCHASE PVE ENERGY FOR"),
                                              Strings.GetParticularString("Purchase PVE energy confirmation question caption", "CONFIRM PURCHASE PVE ENERGY CAPTION"),
                                              cost.HC,
                                              true,
                                              DoBuyPVE,
                                              null); 
    }

    void DoBuyPVE()
    {
        Env.play.PurchaseResourceRefill(ResourceType.PVEEnergy);
    }
}
