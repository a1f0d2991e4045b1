/*
 * Fills a level-up popup with the level digits and the hard-currency reward, plays the level-up
 * sound on its first frame, and closes the owning box on collect, so Init must run before any
 * click.
 */
using UnityEngine;

public class LevelUpContent : MonoBehaviour
{
	public LevelUpLevel	LULevel;
	public UILabel		RewardedHCLabel;
	public ButtonHelper CollectButton;
	
	private MessageBox _ownMBox;
	
	private void Awake()
	{
		CollectButton.SetOnClickDelegate(OnCollectButtonClick);
	}
	
	public void Init(int Level, int rewardedHC, MessageBox ownMBox)
    {
		_ownMBox = ownMBox;
		
		LULevel.Level = Level;
		LULevel.Init();
		CollectButton.SetFlowType(Game.UIElement.COLLECT_LEVELUP_BTN);
		
		RewardedHCLabel.text = rewardedHC.ToString();
    }
	
	void Start()
	{
		GUISounds.Instance.Play(GUISounds.Sounds.LevelUp);
	}
	
	private void OnCollectButtonClick()
	{
		_ownMBox.Close();
	}
}
