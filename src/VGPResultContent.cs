/*
 * Shows the outcome of a purchase reported by the Env.playhaven events, then reports that outcome
 * back through AAds.PlayHaven. Subscribe wires static handlers, and each handler first stores a
 * resolution string in shared static state. Only when a GUI is up does a handler call
 * CreateVGPResultMessage, which builds a sized box, loads this prefab, calls Init, stacks the box
 * and reports the stored resolution. A direct call to CreateVGPResultMessage reports whatever
 * resolution the last handler stored.
 */
using UnityEngine;
using Zenmetor.Localization;
using Game;

public class VGPResultContent : MonoBehaviour {
    public GameObject CaseSuccessObject;
    public GameObject CaseErrorObject;
    public GameObject CaseCancelObject;
    public GameObject CaseDenialObject;
    public GameObject CaseCanNotBuyObject;

    public UILabel ItemNameLabel;

    public UISprite ItemBikeImage;
    public UISprite ItemMysteryBoxImage;
    public UISprite ItemMoneysImage;

    public enum VGPResult {
        Success = 0,
        Error,
        Cancel,
        Denial,
        CanNotBuy
    }

    /// <summary>
    /// Shared by every handler and read only in CreateVGPResultMessage, so it must be set before
    /// that method is called.
    /// </summary>
    private static string PlayHavenResolution;

    public static void Subscribe()
    {
        // Removing before adding keeps exactly one subscription per handler, even if Subscribe is
        // called several times.
        Env.playhaven.OnVGPSuccess -= OnVGPSuccess;
        Env.playhaven.OnVGPSuccess += OnVGPSuccess;

        Env.playhaven.OnVGPError -= OnVGPError;
        Env.playhaven.OnVGPError += OnVGPError;

        Env.playhaven.OnVGPCancel -= OnVGPCancel;
        Env.playhaven.OnVGPCancel += OnVGPCancel;

        Env.playhaven.OnVGPDenial -= OnVGPDenial;
        Env.playhaven.OnVGPDenial += OnVGPDenial;
        
        Env.playhaven.OnVGPCanNotBuy -= OnVGPCanNotBuy;
        Env.playhaven.OnVGPCanNotBuy += OnVGPCanNotBuy;
    }


    private static bool CheckAvail()
    {
        // Popups are built only when a UIManager exists and the game is on its GUI.
        return UIManager.Instance != null && UIManager.IsOnGUI();
    }

    private static void OnVGPSuccess(Game.IAPRef iap)
    {
        // Recorded even when no popup follows. Reporting happens only inside
        // CreateVGPResultMessage, so an outcome that arrives while off the GUI is not reported.
        PlayHavenResolution = "buy";

        if (CheckAvail())
        {
            CreateVGPResultMessage (VGPResult.Success, iap);
        }
    }

    private static void OnVGPError(Game.IAPRef iap, int error)
    {
        PlayHavenResolution = "error";

        if (CheckAvail())
        {
            CreateVGPResultMessage (VGPResult.Error, iap, error);
        }
    }

    private static void OnVGPCancel(Game.IAPRef iap)
    {
        PlayHavenResolution = "cancel";

        if (CheckAvail())
        {
            CreateVGPResultMessage (VGPResult.Cancel, iap);
        }
    }

    private static void OnVGPDenial(Game.IAPRef iap)
    {
        // Denial and can-not-buy report the same "cancel" resolution as an ordinary cancel.
        PlayHavenResolution = "cancel";

        if (CheckAvail())
        {
            CreateVGPResultMessage (VGPResult.Denial, iap);
        }
    }

    private static void OnVGPCanNotBuy(Game.IAPRef iap)
    {
        PlayHavenResolution = "cancel";

        if (CheckAvail())
        {
            CreateVGPResultMessage (VGPResult.CanNotBuy, iap);
        }
    }

    /// <summary>
    /// Creates the VGP result message.
    /// </summary>
    /// <param name="result">Result.</param>
    /// <param name="iap">Iap.</param>
    /// <param name="errorNum">Error number. (Optional value)</param>
    public static void CreateVGPResultMessage(VGPResultContent.VGPResult result, Game.IAPRef iap, int? errorNum = null)
    {
        // A successful purchase gets a taller box, 760 against 475, inside a fixed width of 1100.
        float pows = 475.0f;
        if (result == VGPResultContent.VGPResult.Success)
            pows = 760.0f;

        MessageBox mBox = MessageBox.Create(string.Empty, string.Empty, 1100, pows);
        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/VGPResultContent");
        VGPResultContent vgpResContent = go.GetComponent<VGPResultContent>();

        // Initialize contents
        vgpResContent.Init (result, iap, errorNum, mBox);

        UIMessages.AddMessageBoxOnTopOfStack(mBox);

        // Reported after the box is stacked, using the resolution string stored by the handler.
        AAds.PlayHaven.ReportResolution(iap.id, iap.order , PlayHavenResolution);
    }

    /// <summary>
    /// Activates only the case object that matches result. Each case object must have a child named
    /// ButtonOk, whose click closes the owning box. Only a success fills the name label and item
    /// image.
    /// </summary>
    public void Init (VGPResultContent.VGPResult result, Game.IAPRef iap, int? errorNum, MessageBox ownMBox)
    {
        CaseSuccessObject.SetActive (VGPResultContent.VGPResult.Success == result);
        CaseErrorObject.SetActive (VGPResultContent.VGPResult.Error == result);
        CaseCancelObject.SetActive (VGPResultContent.VGPResult.Cancel == result);
        CaseDenialObject.SetActive (VGPResultContent.VGPResult.Denial == result);
        CaseCanNotBuyObject.SetActive (VGPResultContent.VGPResult.CanNotBuy == result);

        CaseSuccessObject.transform.FindChild ("ButtonOk").gameObject.GetComponent<ButtonHelper>().AddOnClickDelegate (() => { ownMBox.Close (); });
        CaseErrorObject.transform.FindChild ("ButtonOk").gameObject.GetComponent<ButtonHelper>().AddOnClickDelegate (() => { ownMBox.Close (); });
        CaseCancelObject.transform.FindChild ("ButtonOk").gameObject.GetComponent<ButtonHelper>().AddOnClickDelegate (() => { ownMBox.Close (); });
        CaseDenialObject.transform.FindChild ("ButtonOk").gameObject.GetComponent<ButtonHelper>().AddOnClickDelegate (() => { ownMBox.Close (); });
        CaseCanNotBuyObject.transform.FindChild ("ButtonOk").gameObject.GetComponent<ButtonHelper>().AddOnClickDelegate (() => { ownMBox.Close (); });

        if (VGPResultContent.VGPResult.Success == result) {
            string str = Strings.GetParticularString (
                "VGP purchasing",
                "You have successfully purchased {0}."
            );

            // For example, an iap named "Gold Pack" yields "You have successfully purchased Gold
            // Pack.".
            str = string.Format (str, iap.name);

            ItemNameLabel.text = str;

            // Apply image
            ApplyImage (iap.icon);
        }
    }

    /// <summary>
    /// Tries the bike, mystery box and money atlases in that order, and the first one holding the
    /// sprite wins. If none holds it, every image keeps the state the prefab gave it.
    /// </summary>
    private void ApplyImage (string iconName)
    {
        if (ItemBikeImage.atlas.GetSprite (iconName) != null) {
            ItemBikeImage.spriteName = iconName;
            ItemBikeImage.gameObject.SetActive (true);
            return ;
        }

        if (ItemMysteryBoxImage.atlas.GetSprite (iconName) != null) {
            ItemMysteryBoxImage.spriteName = iconName;
            ItemMysteryBoxImage.gameObject.SetActive (true);
            return ;
        }

        if (ItemMoneysImage.atlas.GetSprite (iconName) != null) {
            ItemMoneysImage.spriteName = iconName;
            ItemMoneysImage.gameObject.SetActive (true);
            return ;
        }
    }
}
