/*
 * Shows a signed rating change on the attached UILabel: green with a plus for gains, red for
 * losses, and hidden at zero.
 */
using UnityEngine;

public class RatingDelta : MonoBehaviour {
    private UILabel _ownLabel;
    private Transform _ownTransform;

    private float _stageTime;
    private const float Stage1Time = 2f;
    private const float Stage2Time = 3f;
    private const float Stage1Scale = 75f;
    private const float Stage2Scale = 55f;

    private Vector3 _stage1Position;
    private Vector3 _stage2Position;

    public UILabel ItemNameLabel;
    public Transform MTP_Offset;

    /// <summary>
    /// Caches the label and transform on first use, so Reset needs no prior setup.
    /// </summary>
    private void CheckInit() {
        if (null != _ownLabel) {
            return;
        }
        _ownLabel = gameObject.GetComponent<UILabel>();
        _ownTransform = transform;
    }

    public void Reset(int ratingDelta) {
        CheckInit();
        if (ratingDelta > 0) {
            _ownLabel.text = "+" + ratingDelta.ToString();
            _ownLabel.color = Color.green;
            _ownLabel.enabled = true;
        } else if (ratingDelta < 0) {
            // A negative int already carries its minus sign.
            _ownLabel.text = ratingDelta.ToString();
            _ownLabel.color = Color.red;
            _ownLabel.enabled = true;
        } else {
            _ownLabel.enabled = false;
        }
    }

    private Vector3 GetStep1Position() {
        var pos = ItemNameLabel.transform.localPosition;
        // x is 15 units past the item name label's x plus half its scaled width; for example,
        // width 100, scale 1 and x 0 give 65.
        pos.x = 15f + ItemNameLabel.relativeSize.x * ItemNameLabel.transform.localScale.x * 0.5f + ItemNameLabel.transform.localPosition.x;
        return pos;
    }
}
