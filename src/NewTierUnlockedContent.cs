/*
 * Shows a full-screen tier-unlock presentation inside a message box with no background or close
 * button. Show creates the box, adds this prefab and calls Init. Init fills the previous and new
 * tier labels and colours, the boss picture and rainbow, and up to four minion pictures. The close
 * button is left inert while the intro animation plays; once it stops, Update pulses the tap label
 * and binds the button to close the box and show the race map screen.
 */
using System;
using UnityEngine;
using Game;
using Zenmetor.Localization;
using System.Collections.Generic;

public class NewTierUnlockedContent : MonoBehaviour
{
	public Animation _animation;

	public GameObject main_go;
	public StorylineRainbow rainbow;

	public UITexture Char1Texture;
	public UITexture Char1Shadow;

	public UITexture Char2Texture;
	public UITexture Char2Shadow;

	public UITexture Char3Texture;
	public UITexture Char3Shadow;

	public UITexture Char4Texture;
	public UITexture Char4Shadow;

	public UITexture Char5Texture;
	public UITexture Char5Shadow;

	public UISprite PrevTierBackground;
	public UILabel PrevTierName;
	public UILabel PrevTierNum;

	public UISprite NewTierBackground;
	public UILabel NewTierName;
	public UILabel NewTierNum;

	public ButtonHelper CloseButton;

	public UILabel TapLabel;

	MessageBox _ownMBox;

	public static void Show(Game.StaticEventGroupRef evGroupRef)
	{
		MessageBox mBox = MessageBox.Create(string.Empty, string.Empty);

		mBox.RemoveBackgroundFully();
		mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/NewTierUnlockedContent");
		NewTierUnlockedContent newTier = go.GetComponent<NewTierUnlockedContent>();

		newTier.Init(evGroupRef, mBox);

		UIMessages.AddMessageBoxToStack(mBox);
	}

	/// <summary>
	/// Ends-with test using ordinal string equality; "a/b/boss" ends with "boss", and a shorter
	/// bigStr is never a match.
	/// </summary>
	private bool CheckSubstring(string bigStr, string smallStr){
		int bigCount = bigStr.Length;
		int smallCount = smallStr.Length;
		if(bigCount < smallCount) return false;
		string compareStr = bigStr.Substring(bigCount-smallCount);
		return compareStr.Equals(smallStr);
	}
	
	/// <summary>
	/// Returns the aspect ratio of the first story character whose full image or shadow path ends
	/// the given file name, or 1 when none matches.
	/// </summary>
	private float GetAspect(string imageFileName){
		List<StoryCharacterRef> list = Env.play.reference.GetAll<StoryCharacterRef>();
		for(int i=0; i<list.Count; i++){
			StoryCharacterRef cRef = list[i];
			if(CheckSubstring(imageFileName, cRef.fullImageShadow) || CheckSubstring(imageFileName,cRef.fullImage))
				return cRef.aspectRatio;
		}
		return 1f;
	}

	/// <summary>
	/// A texture missing from Resources hides that slot. A found texture gets its own new
	/// Unlit/Transparent Colored material on every call.
	/// </summary>
	private void SetChar(UITexture uit, string imagepath)
	{
		imagepath = StorylineDialogue.STORYLINE_ImagesPrePath + imagepath;
		UnityEngine.Texture2D tex = Resources.Load(imagepath) as Texture2D;
		if(null == tex)
		{
			uit.gameObject.SetActive(false);
			return;
		}

		Material newMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
		newMaterial.SetTexture("_MainTex", tex);
		uit.material = newMaterial;
	}

	void Init(Game.StaticEventGroupRef evGroupRef, MessageBox ownMBox)
	{
		_ownMBox = ownMBox;

		//set tier names and colors
		string newTierStr = Strings.GetParticularString( "New tier presentation", "TIER {0}");

		// The previous tier is taken as tier - 1, with the same "TIER {0}" format as the new one.
		this.PrevTierBackground.color = UIUtils.GetTierColor(evGroupRef.tier-1);
		this.PrevTierName.text = UIUtils.GetTierName(evGroupRef.tier-1, true);
		this.PrevTierNum.text = string.Format(newTierStr, evGroupRef.tier-1);

		this.NewTierBackground.color = UIUtils.GetTierColor(evGroupRef.tier);
		this.NewTierName.text = UIUtils.GetTierName(evGroupRef.tier, true);
		this.NewTierNum.text = string.Format(newTierStr, evGroupRef.tier);


		StoryCharacterRef bossCRef = Env.play.info.GetStoryBoss(evGroupRef.tier);
		SetChar(this.Char1Texture, bossCRef.fullImage);
		SetChar(this.Char1Shadow, bossCRef.fullImageShadow);
		this.rainbow.Show(bossCRef.teamColors.ToArray());

		List<StoryCharacterRef> minions = Env.play.info.GetStoryMinions(evGroupRef.tier);

		// Slots 2 to 5 take minions 0 to 3 in order; missing minions hide their slot and shadow,
		// and minions beyond the fourth are not shown.
		if(minions.Count < 1)
		{
			this.Char2Texture.gameObject.SetActive(false);
			this.Char2Shadow.gameObject.SetActive(false);
		}
		else
		{
			SetChar(this.Char2Texture, minions[0].fullImage);
			SetChar(this.Char2Shadow, minions[0].fullImageShadow);
		}

		if(minions.Count < 2)
		{
			this.Char3Texture.gameObject.SetActive(false);
			this.Char3Shadow.gameObject.SetActive(false);
		}
		else
		{
			SetChar(this.Char3Texture, minions[1].fullImage);
			SetChar(this.Char3Shadow, minions[1].fullImageShadow);
		}

		if(minions.Count < 3)
		{
			this.Char4Texture.gameObject.SetActive(false);
			this.Char4Shadow.gameObject.SetActive(false);
		}
		else
		{
			SetChar(this.Char4Texture, minions[2].fullImage);
			SetChar(this.Char4Shadow, minions[2].fullImageShadow);
		}

		if(minions.Count < 4)
		{
			this.Char5Texture.gameObject.SetActive(false);
			this.Char5Shadow.gameObject.SetActive(false);
		}
		else
		{
			SetChar(this.Char5Texture, minions[3].fullImage);
			SetChar(this.Char5Shadow, minions[3].fullImageShadow);
		}

		// Cleared here so a tap during the intro animation does nothing; Update binds the close
		// action once the animation has stopped.
		CloseButton.RemoveOnClickDelegates();

		main_go.SetActive(true);
	}

	void Update()
	{
		if(_animation.isPlaying)
		{
		}
		else
		{
			// Alpha swings between 0 and 1 about every 0.48 seconds (2π / 13) and uses real time,
			// so the pulse ignores Time.timeScale.
			float alpha = Mathf.Sin(Time.realtimeSinceStartup*13) * 0.5f + 0.5f;
			this.TapLabel.color = new Color(1f, 1f, 1f, alpha);
			CloseButton.SetOnClickDelegate(ToClose);
		}
	}

	void ToClose()
	{
		_ownMBox.Close();
		GUIManager.Instance.RaceMapScreen.Show();
	}
}
