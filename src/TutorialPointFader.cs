using UnityEngine;

/// <summary>
/// Darkening of the tutorial panel with lit spots over the HUD items a tutorial step is about.
/// SwitchFader lights the spots of the given items and turns the others off; each lit spot stays
/// over its HUD item as that item moves.
/// </summary>
public class TutorialPointFader : MonoBehaviour
{
    /// <summary>
    /// HUD items a tutorial step can point at.
    /// </summary>
    public enum FollowItem
    {
        HUDTricksLine,
        HUDTricksGateWide,
        HUDTricksGateWide2,
        HUDStuntButton,
        HUDPlayer,
    }

    /// <summary>
    /// One lit spot: the object drawn over the item and the HUD object it follows.
    /// </summary>
    [System.Serializable]
    public class FollowPoint
    {
        public FollowItem Item;
        public GameObject Spot;
        /// <summary>
        /// Null leaves the spot where the panel put it.
        /// </summary>
        public Transform Target;
    }

    public FollowPoint[] Points;

    /// <summary>
    /// Turns every spot off; called when the HUD is set up for a race.
    /// </summary>
    public void Init()
    {
        SwitchFader(new FollowItem[0]);
    }

    /// <summary>
    /// Lights the spots of the given items and turns the rest off; an empty array leaves the whole
    /// panel dark.
    /// </summary>
    public void SwitchFader(FollowItem[] items)
    {
        if (null == Points)
            return;

        for (int i = 0; i < Points.Length; i++)
        {
            FollowPoint point = Points[i];
            if (null == point || null == point.Spot)
                continue;

            bool lit = false;
            if (null != items)
            {
                for (int j = 0; j < items.Length; j++)
                {
                    if (items[j] == point.Item)
                    {
                        lit = true;
                        break;
                    }
                }
            }

            if (point.Spot.activeSelf != lit)
                point.Spot.SetActive(lit);
        }

        Follow();
    }

    void LateUpdate()
    {
        Follow();
    }

    /// <summary>
    /// Puts each lit spot over its target, keeping the spot's own depth.
    /// </summary>
    private void Follow()
    {
        if (null == Points)
            return;

        for (int i = 0; i < Points.Length; i++)
        {
            FollowPoint point = Points[i];
            if (null == point || null == point.Spot || null == point.Target || !point.Spot.activeSelf)
                continue;

            Vector3 target = point.Target.position;
            Vector3 pos = point.Spot.transform.position;
            point.Spot.transform.position = new Vector3(target.x, target.y, pos.z);
        }
    }
}
