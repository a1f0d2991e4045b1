/*
 * Pulses the alpha of the UISprite on this object between 0 and its original alpha, one cycle
 * about every 1.26 s (2π/5).
 */
using UnityEngine;

public class PulsedGlowSprite : MonoBehaviour
{
    const float speed = 5f;

    private UISprite _ownSprite;
    private Color _defColor;

    void Awake()
    {
        _ownSprite = gameObject.GetComponent<UISprite>();
        _defColor = _ownSprite.color;
    }

    void Update()
    {
        // Uses real time since startup, so the pulse keeps going when Time.timeScale is 0.
        float _t = Mathf.Sin(Time.realtimeSinceStartup * speed) * 0.5f + 0.5f;
        _ownSprite.color = new Color(_defColor.r, _defColor.g, _defColor.b, _defColor.a * _t);
    }
}
