/*
 * Drives a tap prompt. Every frame it shows or hides a stars effect from the public State and pins
 * two fire-tail transforms to fixed local positions. At start it turns off the spark effect when
 * the HUD is hidden, and it can move the tap sprite forward or back in draw order.
 */
using UnityEngine;
using Racing;

public class TrickTapEndless :MonoBehaviour
{
    //============Members===========
    public TrickLineFire Tail1;
    public TrickLineFire Tail2;

    public UISprite TapSprite;
    
    public GameObject StarsEffect;

    public float Length;

    public GameObject PFX_LightninSparks;
 
    private Transform _tailTransform;
    private Transform _tail2Transform;
    public bool State;
    
    //============Methods===========
    void Awake()
    {
        _tailTransform = Tail1.transform;
        _tail2Transform =  Tail2.transform;
        // The stars effect starts hidden; Update then follows State.
        StarsEffect.gameObject.SetActive(false);
    }

    void Start()
    {
        if (!HUDManagerBase.IsHUDVisible)
        {
            PFX_LightninSparks.gameObject.SetActive(false);
        }
    }

    void Update()
	{
        if (State)
        {
            StarsEffect.gameObject.SetActive(true);
	    }
        else
        {
            StarsEffect.gameObject.SetActive(false);
        }

        // Positions are set again every frame, so movement applied elsewhere is overwritten; the
        // second tail sits 5 units higher.
        _tailTransform.localPosition = new Vector3(55,0,-120);
        _tail2Transform.localPosition = new Vector3(55, 5, -120);
	}

    public void SetTapSpriteToForward()
    {
        // Depth 4 draws the sprite in front of widgets with lower depth; SetTapSpriteToBackward
        // uses 2.
        TapSprite.depth = 4;

    }

    public void SetTapSpriteToBackward()
    {
        TapSprite.depth = 2;
    }
}
