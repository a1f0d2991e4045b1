/*
 * Shows a row of ticket sprites, earned ones in the active color and the rest dimmed, and animates
 * newly earned tickets. Awake caches and disables each ticket's child tweeners, Init sets the
 * colors and the current count, and AnimateTickets plays tweens only for tickets between the old
 * and new count.
 */
using UnityEngine;

[AnalysisExclude]
public class TicketsBar : MonoBehaviour {

	public UISprite[] TicketSprites;
	public float AnimationDelaySec;
	private float ticketStartTime;

	private Color32 activeColor;
	private Color32 dimmedColor;
	private int currentCount = 0;
	private UITweener[][] tweens;

	private void Awake()
	{
		tweens = new UITweener[TicketSprites.Length][];
		for (int i = 0; i < TicketSprites.Length; i++)
		{
			tweens[i] = TicketSprites[i].gameObject.GetComponentsInChildren<UITweener>();
			for(int j = 0; j < tweens[i].Length; j++)
			{
				tweens[i][j].enabled = false;
			}
		}
	}

	public void Init(Color32 color, int count)
	{
		// The dimmed color halves each RGB channel and keeps alpha: (200,100,50) becomes
		// (100,50,25).
		dimmedColor = new Color32((byte)(color.r>>1), (byte)(color.g>>1), (byte)(color.b>>1),color.a);

		for (int i = 0; i < TicketSprites.Length; ++i)
		{
			if (TicketSprites[i]!=null)
			{
				if (i<count)
				{
					TicketSprites[i].color = color;
				}
				else
				{
					TicketSprites[i].color = dimmedColor;
				}
			}
		}
		
		activeColor = color;
		currentCount = count;
	}

	public void AnimateTickets(int newCount)
	{
		// The new count is clamped to the sprite count, and nothing animates unless the count
		// grows; going from 2 to 4 animates tickets 2 and 3 only.
		if( newCount > TicketSprites.Length )
			newCount = TicketSprites.Length;
		
		if (newCount <= currentCount)
			return;

		for (int i=currentCount; i<newCount; ++i)
		{
			TweenColorPreserveAlpha.Begin(TicketSprites[i].gameObject, 0.2f, activeColor).delay = AnimationDelaySec;
			UITweener[] coms = tweens[i];
			if(coms != null)
			{
				for(int j = 0; j <coms.Length; j++)
				{
					coms[j].delay = AnimationDelaySec;
					coms[j].Play(true);
				}
			}
		}
		currentCount = newCount;
	}
}
