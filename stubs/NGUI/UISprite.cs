// Stand-in for the NGUI UI toolkit's UISprite and UISlicedSprite: keep their atlas and sprite name; draw nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	// Serialized under NGUI's own field name, so a prefab can name its atlas.
	[SerializeField] UIAtlas mAtlas;
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get; set; }

	/// <summary>The atlas's entry for the sprite name, or null.</summary>
	public UIAtlas.Sprite GetAtlasSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }
}

public class UISlicedSprite : UISprite
{
}
