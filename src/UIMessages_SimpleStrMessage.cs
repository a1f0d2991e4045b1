/*
 * Animates a label that pops in, fades out and floats upward, then restarts or destroys its own
 * GameObject. Start records the starting scale, position and colours, and each Update rebuilds all
 * three from elapsed time alone.
 */
using UnityEngine;

public class UIMessages_SimpleStrMessage : MonoBehaviour {
    public float FlyHeight = 200.0f;
    public float ToShowDelay = 1.0f;
    public float ToHideDelay = 1.0f;
    public bool Looped = false;
    public UILabel Label;
    public Transform TargetOffset;

    // Use this for initialization
    void Start () {
        defPosition = TargetOffset.transform.localPosition;
	    defScale = TargetOffset.transform.localScale;
        defTextColor = Label.color;
        defShadowColor = Label.effectColor;
        Text = Label.text;
        curtime = 0;
        // Runs one step at once, so the first visible frame shows the label at near-zero scale
        // instead of its full authored size.
        Update();
	}

    private Vector3 defPosition;
    private Vector3 defScale;

    private Color defTextColor;
    private Color defShadowColor;

    protected string _text;
    public string Text { get{ return _text; } set { _text = value; Label.text = _text; } }
   
    private float curtime;

    void Update()
    {
        // Both delays are divisors below, so each is held at 0.001 or more to avoid division by
        // zero.
        if (ToShowDelay < 0.001f)
            ToShowDelay = 0.001f;
        if (ToHideDelay < 0.001f)
            ToHideDelay = 0.001f;
        
        curtime += Time.deltaTime;

        float scal = Mathf.Clamp01(curtime / ToShowDelay);
        // The fourth root makes growth fast at first: a progress of 0.0625 already gives half
        // size.
        scal = Mathf.Sqrt(Mathf.Sqrt(scal));
        TargetOffset.transform.localScale = new Vector3(defScale.x * scal, defScale.y * scal, 1.0f);

        // Opacity stays full until ToShowDelay, then falls linearly to zero at twice ToShowDelay;
        // with ToShowDelay 1, curtime 1.5 gives 0.5.
        float col = 1.0f - Mathf.Clamp01((curtime - ToShowDelay) / ToShowDelay);
        Label.color = new Color(defTextColor.r, defTextColor.g, defTextColor.b, defTextColor.a * col);
        Label.effectColor = new Color(defShadowColor.r, defShadowColor.g, defShadowColor.b, defShadowColor.a * col);

        // Fraction of the whole show-plus-hide span: it sets the rise, and reaching 1 ends the
        // cycle.
        float alpha = (float)(curtime / (ToShowDelay + ToHideDelay));
        TargetOffset.transform.localPosition = defPosition + new Vector3(0.0f, alpha * FlyHeight, 0.0f);
        if (alpha >= 1)
        {
            if (Looped)
                curtime = 0;
            else
                DestroyImmediate(gameObject);
        }
    }
}
