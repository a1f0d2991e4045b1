/*
 * Base class for offer plates that slide between a shown and a hidden local position. Each Update
 * moves the plate half the remaining distance toward its target. When hiding, it snaps into place
 * and deactivates once it is close enough. SetShowState only ever activates the object, leaving
 * deactivation to Update. Subclasses override IsEnabled, which is false here.
 */
using UnityEngine;

public class OfferPlate : MonoBehaviour
{
    public enum ShowState { Show, Hide }

    private Transform _ownTransform;
    protected OfferPlate.ShowState _showState = OfferPlate.ShowState.Hide;

    private Vector3 _showPosition = new Vector3(-444.5f, -210.0f, 0.0f);
    private Vector3 _hidePosition = new Vector3(444.5f, -210.0f, 0.0f);

    public void SetShowState(OfferPlate.ShowState showState)
    {
        _showState = showState;
        {
            if (showState == OfferPlate.ShowState.Show)
                gameObject.SetActive(true);
        }
    }

    protected virtual void Awake()
    {
        _ownTransform = transform;
    }

    protected virtual void Update()
    {
        Vector3 targetPosition = _showState == OfferPlate.ShowState.Show ? _showPosition : _hidePosition;
        // The plate closes half the gap each frame: moving from x 444.5 to -444.5 leaves gaps of
        // 889, then 444.5, then 222.25 units.
        _ownTransform.localPosition = 0.5f * (_ownTransform.localPosition + targetPosition);

        if (_showState == OfferPlate.ShowState.Hide)
        {
            var delta = _ownTransform.localPosition - _hidePosition;
            // A squared distance under 20 means the plate is within about 4.47 units of the hidden
            // spot.
            if (delta.sqrMagnitude < 20.0f)
            {
                _ownTransform.localPosition = _hidePosition;

                gameObject.SetActive(false);
            }
        }
    }

    public virtual bool IsEnabled()
    {
        return false;
    }
}
