/*
 * Animates a UITexture through horizontal bands of a sprite sheet, choosing the material and
 * texture by a numeric state and the horizontal part of the texture to show. SetState installs a
 * fresh material copy, and SetSize scales the transform and stores the width used for the U range.
 * Update advances a frame counter and writes uvRect. CheckInit fetches the UITexture lazily, so
 * SetState and SetSize also work when they are called before Awake.
 */
using UnityEngine;
using Racing;

[ExecuteInEditMode]
public class TrickLineFire : MonoBehaviour
{
    //============Members===========

    public Material DefMaterial;
    public Material FadeMaterial;

    public Texture LightTexture;
    public Texture FireTexture;
    
    private UITexture _ownUITexture;

    private const float TEX_WIDTH = 1024;
    private const float LINES_COUNT = 16;

    private int State = -1;

    private float _width = 1;

    public bool? UseFirstHalf;
    
    //============Methods===========
    public void SetState(int newState)
    {
        CheckInit();
        State = newState;
        // States 0 and 2 show LightTexture across the width (2 with FadeMaterial), 1 shows
        // FireTexture's left half, and 3 and 4 its right half. Any other value changes only State.
        switch (State)
        {
            case 0:
                UseFirstHalf = null;
                _ownUITexture.material = Instantiate(DefMaterial) as Material;
                _ownUITexture.material.SetTexture("_MainTex", LightTexture);
                _ownUITexture.color = new Color(1, 1, 1, 1);
                break;
            case 1:
                UseFirstHalf = true;
                _ownUITexture.material = Instantiate(DefMaterial) as Material;
                _ownUITexture.material.SetTexture("_MainTex", FireTexture);
                _ownUITexture.color = new Color(1, 1, 1, 1);
                break;
            case 2:
                UseFirstHalf = null;
                _ownUITexture.material = Instantiate(FadeMaterial) as Material;
                _ownUITexture.material.SetTexture("_MainTex", LightTexture);
                _ownUITexture.color = new Color(1, 1, 1, 1);
                break;
            case 3:
                UseFirstHalf = false;
                _ownUITexture.material = Instantiate(DefMaterial) as Material;
                _ownUITexture.material.SetTexture("_MainTex", FireTexture);
                _ownUITexture.color = new Color(1, 1, 1, 1);
                break;
            case 4:
                UseFirstHalf = false;
                _ownUITexture.material = Instantiate(DefMaterial) as Material;
                _ownUITexture.material.SetTexture("_MainTex", FireTexture);
                _ownUITexture.color = new Color(1,1, 1, 1);
                break;
        }
    }

    void Awake()
    {
        CheckInit();
    }
    public void SetSize(float width, float height)
    {
        CheckInit();
        transform.localScale = new Vector3(width, height, 1);
        _width = width;
    }

    private void CheckInit()
    {
        if (null != _ownUITexture)
            return;
        _ownUITexture = gameObject.GetComponent<UITexture>();
    }

    private float cadr = 0;
    void Update()
    {
        CheckInit();

        // Advances 24 bands per second and wraps back after passing 16.
        cadr += Time.deltaTime * LINES_COUNT * 1.5f;
        if (cadr > LINES_COUNT)
            cadr -= LINES_COUNT;

        int cd = (int)cadr;

        // The band's bottom edge is cd / 16 plus a 0.002 inset, and its height is reduced by the
        // same inset; for example, cd 3 gives y 0.1895 and height 0.0605.
        float y = 1f/LINES_COUNT*cd + 0.002f;
        
        float w = 0.995f;
        float x = 0;

        if (UseFirstHalf != null)
        {
            if (UseFirstHalf.Value)
            {
                // Half of the width fraction; for example, a width of 256 gives 0.125, and widths
                // of 1024 or more give 0.5.
                w = Mathf.Clamp01(_width/TEX_WIDTH)*0.5f;
                x = 0;
                
            }
            else
            {
                // The right half uses a fixed width starting at 0.5, whatever the size.
                w = 0.495f;
                x = 0.5f;
            }
        }
        else
        {
            // For example, a width of 512 shows half the texture, and 1024 or more shows all of
            // it.
            w = Mathf.Clamp01(_width/TEX_WIDTH);
            x = 0;
        }
        
        _ownUITexture.uvRect = new Rect(x, y, w, 1.0f/LINES_COUNT - 0.002f);
        // Called right after setting uvRect so the new rectangle is applied in the same frame.
        _ownUITexture.Update();
    }
}
