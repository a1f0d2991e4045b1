/*
 * Lays out a tap-and-hold tube widget every frame from its Length and State fields, which the
 * trick line classes write; because of ExecuteInEditMode the layout also runs in the editor. Start
 * caches the three sprite transforms that UpdateTube depends on, sets the two fire lines to states
 * 0 and 1, hides the on-tap fire until State turns true, and hides the sparks when the HUD is not
 * visible.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrickTapHoldTube : MonoBehaviour
{
    public UISprite TapSprite;
    public UISprite ReleaseSprite;
    public UISprite TubeSprite;
    public TrickLineFire TrickLineFire;
    public TrickLineFire TrickLineFireOnTap;
    public GameObject PFX_LightninSparks;

    public float Length;
    public bool State;

    #region Cached variables
    Transform _tapSpriteTransform;
    Transform _releaseSpriteTransform;
    Transform _tubeSpriteTransform;
    #endregion

    // Use this for initialization
    void Start()
    {
        _tapSpriteTransform = TapSprite.transform;
        _releaseSpriteTransform = ReleaseSprite.transform;
        _tubeSpriteTransform = TubeSprite.transform;

        TrickLineFire.SetState(0);
        TrickLineFireOnTap.SetState(1);
        TrickLineFireOnTap.gameObject.SetActive(false);

        if (!HUDManagerBase.IsHUDVisible)
        {
            PFX_LightninSparks.gameObject.SetActive(false);
            return;
        }
    }
	
    // Update is called once per frame
    void Update()
    {
        UpdateTube();
    }

    void UpdateTube()
    {
        _tapSpriteTransform.localPosition = new Vector3(0f, 0f, -30f);
        _releaseSpriteTransform.localPosition = new Vector3(Length, 0f, -30f);
        _tubeSpriteTransform.localPosition = new Vector3(9f, 0f, -10f);
        // The tube's x scale grows with Length but is clamped to [0.01, 10000]: Length 200 gives
        // 293, while Length -100 would give -7 and is held at 0.01.
        _tubeSpriteTransform.localScale = new Vector3(Mathf.Clamp(93f + Length, 0.01f, 10000f), 93f, 1f);

        TrickLineFire.transform.localPosition = new Vector3(55f, 0f, -120f);
        TrickLineFire.SetSize(Length, 110f);

        if (State)
        {
            TrickLineFireOnTap.transform.localPosition = new Vector3(55f, 14f, -120f);
            TrickLineFireOnTap.SetSize(Length, 110f);
            
            // The activeSelf checks keep SetActive from being called every frame when nothing
            // changes.
            if(!TrickLineFireOnTap.gameObject.activeSelf)
                TrickLineFireOnTap.gameObject.SetActive(true);
        }
        else
        {
            if (TrickLineFireOnTap.gameObject.activeSelf)
                TrickLineFireOnTap.gameObject.SetActive(false);
        }
    }

    public void SetTapSpriteToForward()
    {
        TapSprite.depth = 4;
    }

    public void SetTapSpriteToBackward()
    {
        TapSprite.depth = 2;
    }
}
