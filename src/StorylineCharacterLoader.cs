/*
 * Loads a storyline picture from Resources into a fresh UITexture child, then places and stretches
 * it using the offset and aspect settings of the character whose image path matches. ShowImage and
 * HideAndDestroy go in pairs, because the loader keeps only the latest texture and child, which
 * HideAndDestroy unloads and destroys.
 */
using Game;
using UnityEngine;

public class StorylineCharacterLoader : MonoBehaviour {
	private GameObject _imageObject;
	private UITexture _texture;
	private Texture2D _tex2D;

	/// <summary>
	/// Ends-with test: it is true when bigStr finishes with smallStr, e.g. "Images/Storyline/a/b"
	/// against "a/b", and false when smallStr is the longer one.
	/// </summary>
	private bool CheckSubstring(string bigStr, string smallStr) {
		int bigLen = bigStr.Length;
		int smallLen = smallStr.Length;
		if (bigLen < smallLen) {
			return false;
		}

		return bigStr.Substring(bigLen - smallLen).Equals(smallStr);
	}

	/// <summary>
	/// Linear search in which the first character whose full image or shadow path is a suffix of
	/// the requested path wins, so it works with the prefixed paths callers pass.
	/// </summary>
	private StoryCharacterRef FindCharacterByImage(string imageFileName) {
		var chars = Env.play.reference.GetAll<StoryCharacterRef>();
		for (int i = 0; i < chars.Count; i++) {
			if (CheckSubstring(imageFileName, chars[i].fullImageShadow) ||
				CheckSubstring(imageFileName, chars[i].fullImage)) {
				return chars[i];
			}
		}
		return null;
	}

	public void ShowImage(string ImagePath) {
		_tex2D = Resources.Load(ImagePath) as Texture2D;
		// A failed load creates no child and leaves _tex2D null.
		if (null == _tex2D) {
			return;
		}

		Game.StoryCharacterRef character = FindCharacterByImage(ImagePath);

		_texture = NGUITools.AddChild<UITexture>(gameObject);
		_imageObject = _texture.gameObject;
		_imageObject.name = "Image";
		// Смещаем влево, поскольку правая половина текстуры закрыта рамкой диалога.
		float horizontalOffset = character == null ? 0 : character.horizontalOffset;
		// Скрываем ошибку возникшую из-за скейла сцены.
		horizontalOffset /= transform.localScale.x;
		// The offset was divided by this object's x scale, so an offset of 100 under a scale of 2
		// becomes 50 local units.
		Vector3 position = new Vector3(horizontalOffset, 0, 0);
		_imageObject.transform.localPosition = position;

		_imageObject.transform.localRotation = Quaternion.identity;
		_imageObject.layer = gameObject.layer;

		var material = new Material(Shader.Find("Unlit/Transparent Colored"));
		material.SetTexture("_MainTex", _tex2D);
		_texture.material = material;

		// Characters absent from the reference data get no offset and an unscaled width; otherwise
		// only x is stretched by aspectRatio.
		float aspectRatio = character == null ? 1 : character.aspectRatio;
		_imageObject.transform.localScale = new Vector3(aspectRatio, 1, 1);
	}

	public void SetColor(Color clr) {
		if (null != _texture) {
			_texture.color = clr;
		}
	}

	public void HideAndDestroy() {
		if (null != _tex2D) {
			Resources.UnloadAsset(_tex2D);
		}
		_tex2D = null;

		if (null != _imageObject) {
			DestroyImmediate(_imageObject);
		}
		_imageObject = null;
		_texture = null;
	}
}
