/*
 * Shows a localized "please wait" label, if one is assigned, and spins the clock at 300 degrees
 * per second, one turn per 1.2 seconds.
 */
using UnityEngine;

public class TimeBlockContent : MonoBehaviour
{
    public Transform clockTransform;
    public UILabel Label;

    void Awake()
    {
        if (null != Label)
        {
			Label.text = Zenmetor.Localization.Strings.GetParticularString("Expect a response from the server", "Please wait...");
        }
    }

    void Update()
    {
        clockTransform.Rotate(new Vector3(0.0f, 0.0f, -Time.deltaTime * 300.0f));
    }
}
