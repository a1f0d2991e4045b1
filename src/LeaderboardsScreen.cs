/*
 * Shows the weekly leaderboard in a vertical scroll list with its own scrollbar. Each show puts up
 * a time-block message and asks the leaderboard service to refresh. The service then fetches a
 * weekly printout limited by Env.leaderboardCap, which goes either to FillData or to a network
 * error. FillData adds one row per top entry with alternating gray backgrounds. If the player is
 * not among them, it appends a dots row and the player's own row, then scrolls to the player. Each
 * update places the scroll point from the list, and dragging the point sets the list's position.
 */
using Zenmetor.Localization;
using Services.Leaderboards;
using UnityEngine;
using Game;

public class LeaderboardsScreen : GUIScreen
{
    public ButtonHelper ButtonPrizes;
    public VerticalScrollList ScrollList; 
    public UILabel LabelEmptyList;

    public UISprite ScrollLineSprite;
    public UISprite ScrollPointSprite;

    public UIEventListener ScrollerEventListener;
    public GameObject ElementPrefab;
    public UIPanel ClipPanel;

    private MessageBox _timeBlockMsg;
    private bool _isLighted = true;

    protected override void OnAwake()
    {
        DefBackwardScreen = GUIManager.Instance.SafeHouseScreen;
        ScrollerEventListener.onDrag += OnDragSlider;
        ButtonPrizes.SetOnClickDelegate(OnButtonPrizesClick);
    }

    private void OnButtonPrizesClick()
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

    private void RefreshBoard()
    {
        // The message is kept in a field so the success or failure callback can close it.
        _timeBlockMsg = UIMessages.CreateTimeBlockMessage();

        ScrollLineSprite.gameObject.SetActive(false);
        ScrollPointSprite.gameObject.SetActive(false);

        // Dragging stays off until FillData knows whether the list can scroll.
        ScrollerEventListener.gameObject.SetActive(false);

        Env.leaderboards.RefreshLeaderboards(OnLeaderboardsRefreshed);
    }

    private void OnLeaderboardsRefreshed()
    {
        LeaderboardInfo leaderboardInfo = Env.leaderboards.GetLeaderboardByTimeScope(TimeScope.Week);
        Env.leaderboards.GetLeaderboardPrintout(leaderboardInfo, Env.leaderboardCap, FillData, OnLeaderbordsFailed);
    }

    protected  override void OnAfterUpdate()
    {
        // The point moves from y 0 down to minus the line's y scale. For example, a value of 0.25
        // with a line scale of 400 puts it at y -100.
        float value = Mathf.Clamp01(ScrollList.GetScrollValue());
        Vector3 scrollPointPos = ScrollPointSprite.transform.localPosition;
        scrollPointPos.y = -value * ScrollLineSprite.transform.localScale.y;
        ScrollPointSprite.transform.localPosition = scrollPointPos;
    }

    protected override void OnHide()
    {
        ScrollList.Clear();
    }

    private void OnDragSlider(GameObject go, Vector2 vec)
    {
        // The drag delta is in screen pixels and is scaled to UI units by ActiveScreenHeight /
        // Screen.height; if that ratio is 2, a 10-pixel drag moves 20 units. The new y is then
        // mapped back into 0..1 with the inverse of the OnAfterUpdate formula.
        float newPosY = ScrollPointSprite.transform.localPosition.y + vec.y * (UIManager.ActiveScreenHeight / Screen.height);
        ScrollList.SetScrollValue(Mathf.Clamp01(-newPosY / ScrollLineSprite.transform.localScale.y));
    }

    private void OnLeaderbordsFailed()
    {
        // The field is cleared after closing, so a later callback does not close the same message
        // again.
        if (null != _timeBlockMsg)
        {
            _timeBlockMsg.Close();
            _timeBlockMsg = null;
        }
        ScrollList.Clear();

        // mbox is declared before it is assigned so the OK lambda can capture and close it; with
        // the close button off, OK is the only way to dismiss the error.
        MessageBox mbox = null;
        mbox =
            UIMessages.CreateErrorWithDetailsMessage(
                Strings.GetParticularString("Network error msg",
                                            "Unable to Load Leaderboards.\nCheck your internet connection\nand try again."),
                Strings.GetParticularString("Network error msg", "Network Error"),
                Strings.GetParticularString("Network error msg", "OK"),
                () => mbox.Close(),
                null, null, null);
        mbox.CloseButtonEnable = false;
        UIMessages.AddMessageBoxOnTopOfStack(mbox);
    }

    private void FillData(Printout printout)
    {
        if (null != _timeBlockMsg)
        {
            _timeBlockMsg.Close();
            _timeBlockMsg = null;
        }
        ScrollList.Clear();
        // Resetting here means the first row always gets the gray background, because AddElement
        // passes _isLighted as needGrayBack.
        _isLighted = true;

        // With an empty top list, only the empty label shows; the scrollbar stays hidden from
        // RefreshBoard.
        if (0 == printout.top.Count)
        {
            LabelEmptyList.gameObject.SetActive(true);
            return;
        }
        ScrollLineSprite.gameObject.SetActive(true);
        ScrollPointSprite.gameObject.SetActive(true);

        LabelEmptyList.gameObject.SetActive(false);

        long plaerPos = printout.playerEntry.position;
        GameObject playerGameObject = null;
        for (int i = 0; i < printout.top.Count; ++i)
        {
            // The player's row is found by comparing positions with the printout's player entry,
            // and that row is highlighted.
            bool ligtedRow = plaerPos == printout.top[i].position;
            GameObject currentRow = AddElement((int)printout.top[i].position, printout.top[i].playerName, 
                (int)printout.top[i].rankPoints, 0, false, ligtedRow);
            if (plaerPos == printout.top[i].position)
            {
                playerGameObject = currentRow;
            }
        }
        // The player is not in the top list, so a dots row and then the player's highlighted row
        // are appended at the end.
        if (null == playerGameObject)
        {
            AddElement(0, string.Empty, 0, 0, true, false);
            playerGameObject = AddElement((int)printout.playerEntry.position, printout.playerEntry.playerName,
                (int)printout.playerEntry.rankPoints, 0, false, true);
        }
        ScrollList.ScrollToElement(playerGameObject);
        // The scrollbar and its drag listener are shown only when the list is long enough to
        // scroll.
        ScrollLineSprite.gameObject.SetActive(ScrollList.CanScroll());
        ScrollPointSprite.gameObject.SetActive(ScrollList.CanScroll());
        ScrollerEventListener.gameObject.SetActive(ScrollList.CanScroll());
    }

    private GameObject AddElement(int pos, string name, int rp, int atlasthour, bool threedot, bool lighted)
    {
        GameObject goElement = Instantiate(ElementPrefab) as GameObject;

        LeaderboardsElement leaderboardsElement = goElement.GetComponent<LeaderboardsElement>();
        // A dots row resets the alternation, so the row after it gets the gray background. Normal
        // rows flip the flag, so three rows in a row get gray, plain, gray.
        if (threedot)
        {
            leaderboardsElement.InitThreeDots();
            _isLighted = true;
        }
        else
        {
            leaderboardsElement.Init(pos, name, rp, atlasthour, _isLighted, lighted);
            _isLighted = !_isLighted;
        }

        // Every row takes 81 units of height in the list.
        ScrollList.AddElement(leaderboardsElement.gameObject, 81.0f);
        return goElement;
    }
}
