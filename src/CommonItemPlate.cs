/*
 * Edit-time layout helper that scales and positions an item plate's sprites from Width, Height,
 * ImageHeight and StateSlotHeight. In edit mode, Update compares these values with cached copies
 * and calls ResetPlate only when one has changed. It also shows or hides the state-slot sprite to
 * match NeedStateSlot. In play mode, Update does nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CommonItemPlate : MonoBehaviour
{
	const float ADD_PLATE_WIDTH = 15;
	const float ADD_PLATE_HEIGHT = 25;
	const float TILE_OFFSET_WIDTH = 15;
	const float TILE_OFFSET_HEIGHT = 25;
	const float STATESLOT_SPRITE_OFFSET = 10;
	
	public UISprite BackgroundSprite;
	public UISprite TileSprite;
	public UISprite ForIconSlotSprite;
	public UISprite StateSlotSprite;
	
	public float Width;
	public float Height;
	public float ImageHeight;
	
	/// <summary>
	/// Nullable caches make the first edit-mode Update always lay the plate out.
	/// </summary>
	float? _oldWidth;
	float? _oldHeight;
	float? _oldImageHeight;
	float? _oldStateSlotHeight;
	
	public float StateSlotHeight = 135;
	
	public bool NeedStateSlot = true;
	
	void Start()
	{
	}
	
	void Update()
	{
		if(!Application.isPlaying)
		{
			bool changed = false;
			
			if(!_oldWidth.HasValue || _oldWidth.Value != Width)
			{
				_oldWidth = Width;
				changed = true;
			}
			
			if(!_oldHeight.HasValue || _oldHeight.Value != Height)
			{
				_oldHeight = Height;
				changed = true;
			}
			
			if(!_oldImageHeight.HasValue || _oldImageHeight.Value != ImageHeight)
			{
				_oldImageHeight = ImageHeight;
				changed = true;
			}
			
			if(!_oldStateSlotHeight.HasValue || _oldStateSlotHeight.Value != StateSlotHeight)
			{
				_oldStateSlotHeight = StateSlotHeight;
				changed = true;
			}
			
			if(changed) ResetPlate();
			
			if(StateSlotSprite != null && StateSlotSprite.gameObject.activeSelf != NeedStateSlot)
			{
				StateSlotSprite.gameObject.SetActive(NeedStateSlot);
				StateSlotSprite.Update();
			}
		}
	}
	
	void ResetPlate()
	{
		BackgroundSprite.transform.localScale = new Vector3(Width + ADD_PLATE_WIDTH, Height + ADD_PLATE_HEIGHT, 1);
		
		ForIconSlotSprite.transform.localScale = new Vector3(Width, ImageHeight, 1);
		// Top-aligns the icon slot: with Height 300 and ImageHeight 200, its center is at y=50 and
		// its top edge at 150, the plate's top.
		ForIconSlotSprite.transform.localPosition = new Vector3(0, Height*0.5f - ImageHeight*0.5f, -5);
		
		// The tile's height works out to Height - ImageHeight + 103, so 300 and 200 give 203.
		TileSprite.transform.localScale = new Vector3(Width + ADD_PLATE_WIDTH - TILE_OFFSET_WIDTH, Height + ADD_PLATE_HEIGHT - TILE_OFFSET_HEIGHT - ImageHeight + 103, 1);
		// Bottom-aligns the tile 5 units above the plate's bottom: -150 + 101.5 + 5 = -43.5. The z
		// values -5, -10 and -15 layer the sprites.
		TileSprite.transform.localPosition = new Vector3(0, -Height*0.5f + TileSprite.transform.localScale.y*0.5f + 5, -10);
		
		// Only the state-slot sprite may be unassigned; the other three are used without checks.
		if(StateSlotSprite != null)
		{
			StateSlotSprite.transform.localScale = new Vector3(Width - STATESLOT_SPRITE_OFFSET, StateSlotHeight, 1);
			StateSlotSprite.transform.localPosition = new Vector3(0, -Height*0.5f + StateSlotSprite.transform.localScale.y*0.5f + 5, -15);
		}
	}
}
