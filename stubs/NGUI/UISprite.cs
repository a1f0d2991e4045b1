// Stand-in for the NGUI UI toolkit's UISprite and UISlicedSprite: keep their atlas and sprite name; draw nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas { get; set; }
	public string spriteName { get; set; }

	/// <summary>The atlas's entry for the sprite name, or null.</summary>
	public UIAtlas.Sprite GetAtlasSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }
}

public class UISlicedSprite : UISprite
{
}
