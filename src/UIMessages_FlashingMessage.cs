/*
 * Fades a label's text and shadow in and out on a sine wave, then destroys its own GameObject
 * after FlashCount periods. Start records the label's colors and runs one Update so the first
 * frame is already faded.
 */
using UnityEngine;

public class UIMessages_FlashingMessage : MonoBehaviour
{
    public UILabel Label;
    public float FlashPeriod = 0.3f;
    public int FlashCount = 10;

    private Color defTextColor;
    private Color defShadowColor;

    private float curtime;

    protected string _text;

    // Use this for initialization
    void Start()
    {
        defTextColor = Label.color;
        defShadowColor = Label.effectColor;
        Text = Label.text;

        curtime = 0f;
        Update();
    }

    public string Text
    {
        get { return _text; }
        set
        {
            _text = value;
            Label.text = _text;
        }
    }

    void Update()
    {
        curtime += Time.deltaTime;
        // Clamped to the range 0 to 1: t=0 gives 0.5, a quarter period gives 1, and three quarters
        // gives 0.
        float alpha = 0.5f + 2f * Mathf.Sin(2.0f * Mathf.PI * curtime / FlashPeriod);
        alpha = Mathf.Clamp01(alpha);

        Label.color = new Color(defTextColor.r, defTextColor.g, defTextColor.b, defTextColor.a * alpha);
        Label.effectColor = new Color(defShadowColor.r, defShadowColor.g, defShadowColor.b, defShadowColor.a * alpha);

        // With the defaults, 10 × 0.3 destroys the object after 3 seconds.
        if (curtime >= FlashCount * FlashPeriod)
        {
            GameObject.DestroyImmediate(gameObject);
        }
    }
}
