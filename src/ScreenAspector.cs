/*
 * Stretches this object's x scale to follow the screen's aspect ratio. Ticking SetAsDefault
 * records the current x scale and the reference width, 1280 times width/height. From then on, x is
 * set to the recorded scale plus the change in that reference width. For example, recorded at 16:9
 * (about 2275.6) and shown at 4:3 (about 1706.7), x shrinks by about 568.9.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenAspector : MonoBehaviour
{
    public float DefWidth;
    public bool SetAsDefault;

    [HideInInspector]
    public float ScrWidthInSetMomemt;
    [HideInInspector]
    public bool Setted;

    int _steps = 3;

    void Start()
    {
        CorrectSize();
    }

    void CorrectSize()
    {
        // Nothing is changed until a reference has been recorded.
        if (!Setted)
            return;

        float deltaWidth = 1280 * (float)Screen.width / (float)Screen.height - ScrWidthInSetMomemt;
        transform.localScale = new Vector3(DefWidth + deltaWidth, transform.localScale.y, transform.localScale.z);
    }

    public void ForcedUpdate()
    {
        if (SetAsDefault)
        {
            SetAsDefault = false;

            DefWidth = transform.localScale.x;
            ScrWidthInSetMomemt = 1280 * (float)Screen.width / (float)Screen.height;
            Setted = true;
        }

        CorrectSize();
    }
    
    // Update is called once per frame
    void Update ()
    {
        // In play mode this runs only on the first four frames (_steps counts 3, 2, 1, 0); in edit
        // mode it runs every frame.
        if (_steps < 0 && Application.isPlaying)
            return;

        _steps--;

        ForcedUpdate();
	}
}
