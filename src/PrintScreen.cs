/*
 * Takes PNG screenshots on request. The static ShotTheScreen sets a flag on the live instance.
 * After the camera next renders, OnPostRender takes the frame from the PostProcessManager on the
 * same object, forces it opaque and writes it to a numbered file.
 */
using UnityEngine;
using System.IO;

public class PrintScreen : MonoBehaviour
{
    static PrintScreen _instance = null;
    int _shotNum = 0;
    bool _needShot = false;

    public static void ShotTheScreen()
    {
        // Does nothing when no instance is awake; the request is not queued.
        if (_instance == null)
            return;
        _instance._needShot = true;
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void OnPostRender()
    {
        if (!_needShot)
            return;
        _needShot = false;

        Texture2D originShot = GetComponent<PostProcessManager>().DumpScreenshot();

        Color[] colors = originShot.GetPixels();
        // Every pixel's alpha is forced to 1, so the PNG is fully opaque even where the rendered
        // alpha is lower.
        for (int i = 0; i < colors.Length; i++)
            colors[i].a = 1.0f;

        originShot.SetPixels(colors);
        originShot.Apply();

        byte[] bytes = originShot.EncodeToPNG();
        Destroy(originShot);

        File.WriteAllBytes(GetNextShotName(), bytes);
    }

    string GetNextShotName()
    {
        // The number is zero-padded to at least three digits: 7 becomes Sample007.png and 1234
        // stays Sample1234.png. The counter belongs to the instance and starts at 0 for each new
        // one.
        string tName = _shotNum++.ToString();
        while (tName.Length < 3)
            tName = "0" + tName;
        tName = "Sample" + tName + ".png";

        return tName;
    }
}
