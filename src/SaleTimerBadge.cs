/*
 * Shows a countdown badge for an item's active sale. Init stores the item and refreshes at once.
 * After that, Update refreshes only every third frame through SampleRater. Each refresh reads the
 * item's sale state and the current play time. It hides RootObj when there is no item, no sale
 * state, or the current time falls outside the sale window; otherwise it shows the remaining time
 * and the sale text.
 */
using System;
using UnityEngine;

public class SaleTimerBadge : MonoBehaviour
{
	public GameObject RootObj;
	
	public UILabel TimerLabel;
	public UILabel SaleTextLabel;
	public UISprite SaleBadge;
	public UISprite BackLine;
	
	private bool _visible = false;
	
    private Game.PricedRef _item;
    private SampleRater upiRater = new SampleRater(3);
    
    public void Init(Game.PricedRef item)
    {
        _item = item;
        Update_internal();
    }
    
    void Update()
    {
        if (!upiRater.CanIVisualizate())
            return;

        Update_internal();
    }

    void Update_internal()
    {
        if (_item == null)
        {
            this.SetVisible(false);
            return;
        }

        Game.PatchState s = Env.play.info.GetSaleStateForItem(_item);
        if (s == null)
        {
            SetVisible(false);
            return;
        }

        DateTime now = Env.playTime.UtcNow;
        // The window is open at both ends, so the badge is hidden at exactly the start time as
        // well as at or after the end.
        if (s.starts >= now || s.ends <= now)
        {
            this.SetVisible(false);
            return;
        }

        string stringSec = UIUtils.TimeSpanToString(s.ends - now);
        TimerLabel.text = stringSec;
        SaleTextLabel.text = _item.get_saleTextId();
        
        SetVisible(true);
    }

    void SetVisible(bool vis)
    {
        _visible = vis;

        // SetActive is only called when the active state actually changes.
        if (RootObj.activeSelf != _visible)
            RootObj.SetActive(_visible);
    }
}

/// <summary>
/// Counts calls and allows one in every period; for example, with period 3 the answers are false,
/// false, true, and then the count repeats.
/// </summary>
public class SampleRater
{
    int _step;
    int _period = 3;

    public SampleRater(int period)
    {
        _period = period;
    }

    public bool CanIVisualizate()
    {
        _step++;
        if (_step >= _period)
        {
            _step = 0;
            return true;
        }

        return false;
    }
}
