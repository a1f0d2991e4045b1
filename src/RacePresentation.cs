/*
 * Spawns a floating 3D caption-and-text panel beside a bike. Show loads the prefab and calls Init,
 * which sets the texts and places the panel in world space. Update then turns the panel every
 * frame so that it follows the bike's heading.
 */
using UnityEngine;

public class RacePresentation : MonoBehaviour
{
    public UILabel CaptionLabel;
    public UILabel TextLabel;

    private Transform _cameraTransform;
    private Transform _bikeTransform;

    public static RacePresentation Show(Transform CameraTransform, Transform bikeTransform, string Caption, string Text)
    {
        GameObject prefab = Resources.Load("Prefabs/Elements/3DRacePresentation") as GameObject;
        GameObject presObj = GameObject.Instantiate(prefab) as GameObject;

        RacePresentation pres = presObj.GetComponent<RacePresentation>();
        pres.Init(CameraTransform, bikeTransform, Caption, Text);
        return pres;
    }

    private void Init(Transform CameraTransform, Transform bikeTransform, string Caption, string Text)
    {
        _cameraTransform = CameraTransform;
        _bikeTransform = bikeTransform;

        CaptionLabel.text = Caption;
        TextLabel.text = Text;

        transform.parent = null;
        // Unparented, the panel sits 1.8 units up and 1.1 units toward the bike's left.
        transform.position = bikeTransform.position + new Vector3(0.0f, 1.80f, 0.0f) - bikeTransform.right * 1.1f;
        transform.localScale = Vector3.one;
    }

    void Update()
    {
        float dot = Vector3.Dot(_bikeTransform.forward, _cameraTransform.position - transform.position);
        // If the camera is behind the panel along the bike's forward axis, the panel uses the
        // bike's yaw; otherwise it uses that yaw plus 180.
        float angle = dot < 0 ? 0.0f : 180.0f;
        transform.rotation = Quaternion.Euler(0, _bikeTransform.rotation.eulerAngles.y + angle, 0);
    }
}
