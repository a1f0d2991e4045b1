/*
 * Screen that goes back to the garage and clears the 3D background when shown.
 */
using UnityEngine;

public class MatchMakingScreen : GUIScreen
{
    protected override void OnAwake()
    {
        DefBackwardScreen = UIManager.GUIManager.GarageScreen;
    }

    private void OnButtonBankClick()
    {
    }

    protected override void OnShow()
    {
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
    }
}
