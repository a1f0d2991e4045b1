/*
 * Shows the token count owned in the ongoing season and enables its panel only while a season
 * runs. Update refreshes on one frame in 21, since updateStep counts down 20 skipped frames after
 * each refresh.
 */
using UnityEngine;

public class TokensInBikeShop : MonoBehaviour
{
    public UILabel CountLabel;

    private UIPanel _ownPanel;
    private int updateStep = 0;

    void Start()
    {
        this._ownPanel = this.gameObject.GetComponent<UIPanel>();
    }

    void Update()
    {
        if (this.updateStep > 0)
        {
            this.updateStep--;
            return;
        }
        this.updateStep = 20;

        if (Env.play.info.GetOngoingSeason() != null)
        {
            this._ownPanel.enabled = true;
            
            this.CountLabel.text = Env.play.info.GetOngoingSeasonTokensOwned().ToString();
        }
        else
        {
            this._ownPanel.enabled = false;
        }
    }
}
