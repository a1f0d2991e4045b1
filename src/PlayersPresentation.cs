/*
 * Spawns a floating 3D panel beside a bike that shows the player name, bike name, tier, rating and
 * best score. Show loads the prefab from Resources, instantiates it and calls Init. Init fills the
 * labels, places the panel in world space next to the bike and stores the camera and bike
 * transforms. Update then turns the panel every frame to match the bike's heading, flipped 180
 * degrees depending on which side of the bike the camera is on.
 */
using UnityEngine;

public class PlayersPresentation : MonoBehaviour
{
	public UILabel PlayerNameLabel;
	public UILabel BikeNameLabel;
	public UILabel TierNameLabel;
	public UILabel RatingLabel;
	public UILabel MaxScoreLabel;
    public UISprite TierPlateSprite;

    private Transform _cameraTransform;
    private Transform _bikeTransform;

    public static PlayersPresentation Show(Transform CameraTransform, Transform bikeTransform, string playerName, string bikeName, int tier, int bikeRating, int maxScore)
    {
        GameObject prefab = Resources.Load("Prefabs/Elements/3DPlayersPresentation") as GameObject;
        GameObject presObj = GameObject.Instantiate(prefab) as GameObject;

        PlayersPresentation pres = presObj.GetComponent<PlayersPresentation>();
        pres.Init(CameraTransform, bikeTransform, playerName, bikeName, tier, bikeRating, maxScore);
        return pres;
    }

    private void Init(Transform CameraTransform, Transform bikeTransform, string playerName, string bikeName, int tier, int bikeRating, int maxScore)
    {
        _cameraTransform = CameraTransform;
        _bikeTransform   = bikeTransform;

        PlayerNameLabel.text = playerName;
		BikeNameLabel.text   = bikeName;
		TierNameLabel.text   = UIUtils.GetTierName(tier);
		RatingLabel.text     = bikeRating.ToString();
		MaxScoreLabel.text   = maxScore.ToString();

        transform.parent     = null;
        // Unparented, the panel sits 1.8 units above the bike and 1.1 units toward the bike's
        // left, since it subtracts the right vector.
        transform.position   = bikeTransform.position + new Vector3(0.0f, 1.80f, 0.0f) - bikeTransform.right * 1.1f;
        transform.localScale = Vector3.one;

        TierPlateSprite.color = UIUtils.GetTierColor(tier);
    }

    void Update()
    {
        // The sign of the dot product tells whether the camera lies behind (negative) or ahead of
        // the panel along the bike's forward axis. The result picks a yaw of either the bike's own
        // heading or that heading plus 180.
        float dot = Vector3.Dot(_bikeTransform.forward, _cameraTransform.position - transform.position);
        float angle = dot < 0 ? 0.0f : 180.0f;
        transform.rotation = Quaternion.Euler(0, _bikeTransform.rotation.eulerAngles.y + angle, 0);
    }
}
