/*
 * Shows the weekly PVP leaderboard in a vertical scroll list. RefreshBoard shows a blocking
 * message and asks Env.leaderboards to refresh. OnLeaderboardsRefreshed then requests a printout
 * of the week board, capped at Env.leaderboardCap, which ends in either FillData or
 * OnLeaderbordsFailed; both close the blocking message. FillData lists the top entries and, if the
 * player is not among them, adds a gap row and the player's own row. It then scrolls to the player
 * and shows the scroller only when the list can scroll.
 */
using UnityEngine;
using Zenmetor.Localization;
using Services.Leaderboards;

public class PVPLeaderboardsScreen : GUIScreen {
    public ButtonHelper ButtonPrizes;
    public VerticalScrollList ScrollList;
    public UILabel LabelEmptyList;
    public UISprite ScrollLineSprite;
    public UISprite ScrollPointSprite;
    public UIEventListener ScrollerEventListener;
    public GameObject ElementPrefab;
    public UIPanel ClipPanel;

    private MessageBox _timeBlockMsg;
    /// <summary>
    /// Alternates for each row to stripe the backgrounds; it is reset at the start of each fill and
    /// after a gap row.
    /// </summary>
    private bool _isLighted = true;

    protected override void OnAwake()
    {
        DefBackwardScreen = GUIManager.Instance.PVPMainScreen;

        ScrollerEventListener.onDrag += OnDragSlider;

        ButtonPrizes.SetOnClickDelegate(OnButtonPrizesClick);
    }
	
	void OnButtonPrizesClick()
	{
		GUIManager.Instance.PVPPrizesScreen.Show();
	}

    protected override void BeforeFirstShow()
	{
    }

    protected override void OnShow()
    {
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);

        ScrollLineSprite.gameObject.SetActive(false);
        ScrollPointSprite.gameObject.SetActive(false);

        RefreshBoard();
    }

    public void RefreshBoard()
	{
        // The message stays open until FillData or OnLeaderbordsFailed closes it.
        _timeBlockMsg = UIMessages.CreateTimeBlockMessage();

        ScrollLineSprite.gameObject.SetActive(false);
        ScrollPointSprite.gameObject.SetActive(false);
        ScrollerEventListener.gameObject.SetActive(false);
        Env.leaderboards.RefreshLeaderboards(OnLeaderboardsRefreshed);
    }

    void OnLeaderboardsRefreshed()
    {
        Game.LeaderboardInfo leaderboard = Env.leaderboards.GetLeaderboardByTimeScope(Game.TimeScope.Week);
        Env.leaderboards.GetLeaderboardPrintout(leaderboard, Env.leaderboardCap, FillData, OnLeaderbordsFailed);
    }

    protected override void OnAfterUpdate()
    {
        float y = Mathf.Clamp01(ScrollList.GetScrollValue());

        Vector3 posPoint = ScrollPointSprite.transform.localPosition;
        // The line runs downward, so y is negative: a scroll value of 0.25 on a line of height 600
        // puts the point at y = -150.
        posPoint.y = -y * ScrollLineSprite.transform.localScale.y;

        ScrollPointSprite.transform.localPosition = posPoint;
    }

    protected override void OnHide()
	{
        ScrollList.Clear();
    }

    private void OnDragSlider( GameObject go, Vector2 vec)
	{
        float scrollValue = ScrollPointSprite.transform.localPosition.y + vec.y * (UIManager.ActiveScreenHeight / Screen.height);
        // Negates back to a scroll value: a point at -150 dragged by -30 units gives 180 / 600 =
        // 0.3, clamped to [0, 1].
        ScrollList.SetScrollValue(Mathf.Clamp01(-scrollValue / ScrollLineSprite.transform.localScale.y));
    }

    private void OnLeaderbordsFailed()
    {
        // The null check and reset mean the message is closed at most once.
        if (null != _timeBlockMsg)
        {
            _timeBlockMsg.Close();
            _timeBlockMsg = null;
        }

		ScrollList.Clear();
		
		MessageBox msg = MessageBox.Create(
			Strings.GetParticularString("Leaderboards screen", "Error to leaderboards loading"), 
			Strings.GetParticularString("Leaderboards screen", "LEADERBOARDS WILL NOT LOADED"),
			1100, 
		    500);
		
		UIMessages.AddMessageBoxOnTopOfStack(msg);
    }

    private void FillData(Services.Leaderboards.Printout printout)
    {
        if (null != _timeBlockMsg)
        {
            _timeBlockMsg.Close();
            _timeBlockMsg = null;
        }

        ScrollList.Clear();
        _isLighted = true;


        // With no entries, only the empty label shows; the scroller parts stay hidden from
        // RefreshBoard.
        if (printout.top.Count == 0)
        {
            LabelEmptyList.gameObject.SetActive(true);
            return;
        }


        ScrollLineSprite.gameObject.SetActive(true);
        ScrollPointSprite.gameObject.SetActive(true);
        LabelEmptyList.gameObject.SetActive(false);

        // The player's row is found by matching positions, not names; that row is lit.
        long playerPosition = printout.playerEntry.position;
        GameObject gotoGo = null;
        for (int i = 0; i < printout.top.Count; ++i)
        {
            bool isPlayerIs = playerPosition == printout.top[i].position;
            GameObject go = AddElement((int)printout.top[i].position, printout.top[i].playerName, (int)printout.top[i].rankPoints, 0, false, isPlayerIs);
            
            if (playerPosition == printout.top[i].position)
            {
                gotoGo = go;
            }
        }

        // The player is outside the top list, so a gap row and a lit player row are added at the
        // end and the list scrolls to that row.
        if (null == gotoGo)
        {
           AddElement(0, string.Empty, 0, 0, true, false);
           gotoGo = AddElement((int)printout.playerEntry.position, printout.playerEntry.playerName, (int)printout.playerEntry.rankPoints, 0, false, true);
        }

        ScrollList.ScrollToElement(gotoGo);

        // The scroller parts appear only when the list content is larger than the view.
        ScrollLineSprite.gameObject.SetActive(ScrollList.CanScroll());
        ScrollPointSprite.gameObject.SetActive(ScrollList.CanScroll());
        ScrollerEventListener.gameObject.SetActive(ScrollList.CanScroll());
    }

    private GameObject AddElement(int pos, string name, int rp, int atlasthour, bool threedot, bool lighted)
    {
        GameObject newGo = Instantiate(ElementPrefab) as GameObject;

        PVPLeaderboardsElement plate = newGo.GetComponent<PVPLeaderboardsElement>();
        if (threedot)
        {
            plate.InitThreeDots();
            _isLighted = true;
        }
        else
        {
            // Rows get true, false, true and so on for the gray background, starting again at true
            // after each gap row.
            plate.Init(pos, name, rp, atlasthour, _isLighted, lighted);
            _isLighted = !_isLighted;
        }
        // Every row uses a fixed height of 81.
        ScrollList.AddElement(plate.gameObject, 81.0f);

        return newGo;
    }
}
