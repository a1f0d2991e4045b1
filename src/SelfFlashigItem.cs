/*
 * Flashes the alpha of the UILabel and/or UISprite on this object after a delay. Awake hides it
 * with alpha 0. Show activates it and sets the start time. After that, Update drives the alpha
 * with a sine of real time, one cycle about every 0.9 s (2π/7), held at 0 until the delay has
 * passed.
 */
using UnityEngine;

public class SelfFlashigItem : MonoBehaviour
{
    private UILabel _ownLabel;
    private UISprite _ownSprite;

    private float _showTime;

    void SetAlpha(float alpha)
    {
        // Only alpha is replaced; each component keeps its own RGB.
        if (null != _ownLabel)
            _ownLabel.color = new Color(_ownLabel.color.r, _ownLabel.color.g, _ownLabel.color.b, alpha);

        if (null != _ownSprite)
            _ownSprite.color = new Color(_ownSprite.color.r, _ownSprite.color.g, _ownSprite.color.b, alpha);
    }

    void Awake()
    {
        _ownLabel = gameObject.GetComponent<UILabel>();
        _ownSprite = gameObject.GetComponent<UISprite>();
        SetAlpha(0.0f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(float timeDelay)
    {
        gameObject.SetActive(true);
        _showTime = Time.realtimeSinceStartup + timeDelay;
        // Calls Update directly so the alpha is set in the same frame as Show.
        Update();
    }

    void Update()
    {
        float _show = Time.realtimeSinceStartup > _showTime ? 1.0f : 0.0f;
        float _visibility = Mathf.Sin(Time.realtimeSinceStartup * 7f);
        SetAlpha(_visibility * _show);
    }
}
