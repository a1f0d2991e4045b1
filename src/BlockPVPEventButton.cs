/*
 * Every tenth frame, starting with the first, asks the play exclusions whether Element is
 * inactive, shows OwnBlocker to match, and tints the optional OwnLabel with LabelBlockColor when
 * blocked or white otherwise.
 */
using UnityEngine;
using Game;


[AnalysisExclude]
public class BlockPVPEventButton : MonoBehaviour {

	public UIElement Element;
	public UILabel OwnLabel;
	public Color LabelBlockColor;
	public GameObject OwnBlocker;
	
	private int step = 0;
	
	// Update is called once per frame
	void Update () {
		if(step%10 == 0)
		{
			bool IsBlocked = Env.play.exclusions.IsInactive (Element);
			if(OwnBlocker.activeSelf != IsBlocked)
			{
				OwnBlocker.SetActive(IsBlocked);
			}		
			
			if (null != OwnLabel)
				OwnLabel.color = IsBlocked ? LabelBlockColor : Color.white;
		}
		step ++;
	}
}
