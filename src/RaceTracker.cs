/*
 * Shows a row of numbered event buttons for an event chain, with previous and next arrows. Show
 * derives how many events are completed from the chain progress. Init checks the counts, then
 * Select clamps the choice to the unlocked range, redraws every item and reports the index to
 * RaceMapScreen. Items are a fixed pool from the scene: unlocked ones show numbers, locked ones
 * show a lock, and any beyond the total are hidden.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class RaceTracker : MonoBehaviour
{
	public List<GameObject> Items;
	public UISprite Background;
	
	public int TotalCount = 2;
	public int UnlockCount = 2;
	
	public ButtonHelper ButtonPrev;
    public ButtonHelper ButtonNext; 

	private int _totalCount;
	private int _unlockCount;
	private int _selected;
	private int _completedCount;
	
	private void Awake()
	{
		ButtonPrev.SetOnClickDelegate(OnButtonPrevClick);
        ButtonNext.SetOnClickDelegate(OnButtonNextClick);

        for (int i = 0; i < Items.Count; i++)
		{
			// Copies the loop index so that each lambda captures its own item number.
			int itn = i;
			Items[i].GetComponent<ButtonHelper>().SetOnClickDelegate(() => OnItemClick(itn));
		}			
		
		Hide();
	}
	
	public bool IsShown()
	{
		return gameObject.activeSelf;
	}
	
	public int GetSelectedNum()
	{
		return _selected;
	}
	
	public void Hide()
	{
		 gameObject.SetActive(false);
	}
	
	public void SetDisplayPosition(Vector2 displayPos)
	{
		// Centres the tracker horizontally on the point and drops it 150 units below. With a
		// background width of 280, x moves left by 140.
		displayPos.x -= Background.transform.localScale.x * 0.5f;
		displayPos.y -= 150;
		gameObject.transform.localPosition = displayPos;
	}

    public void Show(int totalCount, int unlockCount, int selected, StaticEventChainRef currentEventChainRef) 
   {
		float progress = Env.play.info.GetEventChainProgress(currentEventChainRef);
		// Converts the fraction into a count. For example, progress 0.4 over 5 events gives 2, so
		// items 1 and 2 are coloured as completed.
		_completedCount = Mathf.RoundToInt(progress * totalCount);
		Init(totalCount, unlockCount, selected);
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Returns silently when the counts do not fit the pool or are out of order. In that case Show
	/// still activates the tracker with the previous counts.
	/// </summary>
	private void Init(int totalCount, int unlockCount, int selected)
	{
		if (Items.Count < totalCount)
			return;
		
		if (0 > totalCount)
			return;
		
		if (0 > unlockCount)
			return;
		
		if (unlockCount > totalCount)
			return;
		
		_totalCount = totalCount;
		_unlockCount = unlockCount;
				
		Select(selected);
		
		Resize();
	}

    private void ReinitAll()
    {
        // Each arrow is hidden at its end of the unlocked range.
        ButtonPrev.gameObject.SetActive(_selected > 0);
		ButtonNext.gameObject.SetActive(_selected < _unlockCount - 1);

        for (int i = 0; i < _unlockCount; i++)
            InitItem(i, false, i == _selected );

        for (int i = _unlockCount; i < _totalCount; i++)
            InitItem(i, true, false);
		
		for (int i = _totalCount; i < Items.Count; i++)
            Items[i].SetActive(false);
    }

    private void InitItem(int itemNum, bool isLocked, bool isSelected)
    {
		Items[itemNum].SetActive(true);
		
        Transform transform = Items[itemNum].transform; 
        // Items are spaced 50 units apart, and Resize sizes the background to the same pitch.
        transform.localPosition = new Vector3(50 * (itemNum), 0.0f, 0.0f);

        UILabel label = transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        UISprite lock_icon = transform.FindChild("LockIcon").gameObject.GetComponent<UISprite>();
        
        Items[itemNum].GetComponent<BoxCollider>().enabled = true;

        transform.FindChild("SelectedArrow").gameObject.SetActive(isSelected);
		
        if (isLocked)
        {
            label.gameObject.SetActive(false);
            lock_icon.gameObject.SetActive(true);
        }
        else
        {
            lock_icon.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
            label.text = (itemNum + 1).ToString();
			
			// The selected item is white, completed items are green and the rest are yellow.
			if (isSelected)
			{
				label.color = new Color(1, 1, 1, 1);
			}
			else if (itemNum < _completedCount)
			{
				label.color = new Color(0.3f, 1, 0.3f, 1);
			}
			else
			{
				label.color = new Color(1, 1, 0.3f, 1);
			}
        }
    }

    private void Select(int num)
    {
        // Clamping keeps arrow clicks from stepping past the first or last unlocked event.
        _selected = Mathf.Clamp(num, 0, _unlockCount - 1);
		
        ReinitAll();
		
        (UIManager.GUIManager.RaceMapScreen as RaceMapScreen).SetCurrentEventNum(_selected);
	}

    private void Resize()
    {
		// The width is 50 per item plus 30. For 3 items that gives 180, which places the next
		// button at x=232.
		Background.transform.localScale = new Vector3(_totalCount * 50 + 30,  Background.transform.localScale.y, Background.transform.localScale.z);
		
        ButtonNext.transform.localPosition = new Vector3(Background.transform.localScale.x + 52, ButtonNext.transform.localPosition.y, ButtonNext.transform.localPosition.z); 
    }
	
	private void OnButtonPrevClick()
	{	
		Select(_selected - 1);
	}
	
	private void OnButtonNextClick()
	{
		Select(_selected + 1);
	}
	
	private void OnItemClick(int itemNum)
	{
		// Clicks on locked or out-of-range items are ignored.
		if (itemNum < 0 || itemNum > _unlockCount - 1)
			return;
		
		Select(itemNum);
	}
}
