/*
 * Places the Elements transforms in one centered horizontal row in Start, and again whenever
 * Resize is called, spacing them from the screen width in UI units. ExecuteInEditMode makes Start
 * run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BottomButtonsController : MonoBehaviour {

    public Transform[] Elements;

    public float ActiveScreenWidth = 1000f;

	void Start () {

        var uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        if (null != uiRoot)
        {
            // Width in UI units is the root's active height times the screen aspect ratio; 1000 is
            // kept when no UIRoot is found.
            ActiveScreenWidth = (float)uiRoot.activeHeight * Screen.width / Screen.height;
        }

        // Example: 3 elements with width 1000 give 2 columns, a step of 250 and a start of -250,
        // placing the elements at -250, 0 and 250.
        var columnCount = (Elements.Length - 1) / 2 + 1;
        var stepSize = 0.5f * ActiveScreenWidth / columnCount;
        float startPos = -0.5f * (Elements.Length - 1) * stepSize;
        for (int i = 0; i < Elements.Length;++i )
        {
            Elements[i].transform.localPosition = new Vector3(startPos, 0, 0);

            startPos += stepSize;
        }
	}
    public void Resize()
    {

        var uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        if (null != uiRoot)
        {
            ActiveScreenWidth = (float)uiRoot.activeHeight * Screen.width / Screen.height;
        }

        var columnCount = (Elements.Length - 1) / 2 + 1;
        var stepSize = 0.5f * ActiveScreenWidth / columnCount;
        float startPos = -0.5f * (Elements.Length - 1) * stepSize;
        for (int i = 0; i < Elements.Length; ++i)
        {
            Elements[i].transform.localPosition = new Vector3(startPos, 0, 0);

            startPos += stepSize;
        }
    }
}
