/*
 * One head plate of a team presentation. ShowImage sets the name label, adds a UITexture child
 * under TextureOffset with the character's head image and activates the plate. HideAndDestroy
 * unloads that texture, destroys the child and deactivates the plate, and repeated calls find
 * nothing left to free.
 */
using UnityEngine;

public class StorylineSmallPersPlate : MonoBehaviour {
	public Transform TextureOffset;
	public UILabel NameLabel;

	private GameObject _imageObject;
	private UITexture _texture;
	private Texture2D _tex2D;

	public void ShowImage(StorylineDialoguePersonage Persone) {
		NameLabel.text = Persone.Name;

		_texture = NGUITools.AddChild<UITexture>(TextureOffset.gameObject);
		_imageObject = _texture.gameObject;
		_imageObject.name = "Image";
		_imageObject.transform.localPosition = Vector3.zero;
		_imageObject.transform.localScale = Vector3.one;
		_imageObject.transform.localRotation = Quaternion.identity;
		_imageObject.layer = gameObject.layer;

		var material = new Material(Shader.Find("Unlit/Transparent Colored"));
		_tex2D = Resources.Load(StorylineDialogue.STORYLINE_ImagesPrePath + Persone.HeadImagePath) as Texture2D;
		material.SetTexture("_MainTex", _tex2D);
		_texture.material = material;
		gameObject.SetActive(true);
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
		gameObject.SetActive(false);
	}
}
