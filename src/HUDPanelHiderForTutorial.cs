/*
 * At Start, deactivates this object when the play exclusions contain Race_DisableHudTopPlate;
 * otherwise it stays active.
 */
using UnityEngine;
using Game;

public class HUDPanelHiderForTutorial : MonoBehaviour
{
    private bool IsNeedShow()
    {
        return !Env.play.exclusions.Has<Race_DisableHudTopPlate>();
    }

    private void Start()
    {
        this.gameObject.SetActive(IsNeedShow());
    }
}
