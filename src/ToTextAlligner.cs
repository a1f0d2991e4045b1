/*
 * Every frame, places this object at the label's local position, moved left by the label's scaled
 * width, plus AddOffset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ToTextAlligner : MonoBehaviour
{
    public UILabel TextLabel;
    public Vector3 AddOffset;

    // Update is called once per frame
    void Update()
    {
        if (null == TextLabel)
            return;

        // Multiplying relativeSize by the label's localScale gives the label's extent in the same
        // units as its localPosition.
        Vector2 _addSize = TextLabel.relativeSize;
        _addSize.x *= TextLabel.transform.localScale.x;
        _addSize.y *= TextLabel.transform.localScale.y;

        Vector3 _newPos = TextLabel.transform.localPosition;
        // For example, a relative width of 0.5 at x scale 200 moves this object 100 units left of
        // the label's position.
        _newPos.x -= _addSize.x;

        transform.localPosition = _newPos + AddOffset;
    }
}
