/*
 * Each frame, also in the editor, this object is scaled to back a label: the label's relative size
 * times its scale, plus AdditinalSize as padding.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LabelBackGlow : MonoBehaviour
{
	public UILabel Label;
	private Transform _ownSpriteTransform;
	
	public Vector2 AdditinalSize;
	
	private Transform _labelTransform;
	
    private void Update()
    {
		if (null == Label)
		{
			return;
		}
		
		if (null == _labelTransform)
		{
			_labelTransform = Label.transform;
		}
		
		if (null == _ownSpriteTransform)
		{
			_ownSpriteTransform = gameObject.transform;
		}

		Vector2 scale = new Vector2(_labelTransform.localScale.x, _labelTransform.localScale.y);

		// Relative size (4, 1) at scale 20, plus (10, 6), gives (90, 26).
		Vector2 newScale = new Vector2(
				Label.relativeSize.x * scale.x + AdditinalSize.x,
				Label.relativeSize.y * scale.y + AdditinalSize.y
			);

        _ownSpriteTransform.localScale = new Vector3(newScale.x, newScale.y, 1);
    }
}
