/*
 * Sets up the post-race 3D scene with the player's and the opponent's bikes and drivers. Either
 * FillSelf overload first stores a PostRace build profile for each side and then calls Fill, which
 * builds each model on first use or updates the existing one, seats it at its spawn point and
 * caches its Animator. Only the overload taking GameplayResultData goes on to start the win/lose
 * animations and particles, so StartAnim relies on Fill having set both animators first.
 */
using UnityEngine;

public class PostGameplayBikes3D : MonoBehaviour
{
    private Animator _opponentAnimator;
    private GameObject _opponentVehModel;
    private VehicleBuildProfile _opponentProfile;
    public GameObject opponentWinParticles;
    public Transform opponentBikeSpawnPos;
    private Animator _playerAnimator;
    private GameObject _playerVehModel;
    private VehicleBuildProfile _playerProfile;
    public GameObject playerWinParticles;
    public Transform playerBikeSpawnPos;

    /// <summary>
    /// Returns a new VehicleBuildProfile made from the event's one with context set to PostRace;
    /// the assignment targets the new object, not eventProfile.
    /// </summary>
    private VehicleBuildProfile GetVehicleBuildProfileFromEvent(VehicleBuildProfile eventProfile)
    {
        return new VehicleBuildProfile(eventProfile) { context = VehicleBuildProfile.Context.PostRace };
    }

    /// <summary>
    /// A null field means no model exists yet and one is built; otherwise the existing model is
    /// updated in place, so repeated fills keep one model per side.
    /// </summary>
    private void Fill()
    {
        if (this._playerVehModel == null)
        {
            this._playerVehModel = VehicleBuilder.BuildVehicleWithDriver(this._playerProfile);
        }
        else
        {
            VehicleBuilder.UpdateVehicle(this._playerVehModel, this._playerProfile);
        }
        if (this._opponentVehModel == null)
        {
            this._opponentVehModel = VehicleBuilder.BuildVehicleWithDriver(this._opponentProfile);
        }
        else
        {
            VehicleBuilder.UpdateVehicle(this._opponentVehModel, this._opponentProfile);
        }
        // Zero local position and identity rotation put each model exactly on its spawn transform,
        // whatever pose it had before.
        this._playerVehModel.transform.parent = this.playerBikeSpawnPos;
        this._playerVehModel.transform.localPosition = Vector3.zero;
        this._playerVehModel.transform.localRotation = Quaternion.identity;
        this._opponentVehModel.transform.parent = this.opponentBikeSpawnPos;
        this._opponentVehModel.transform.localPosition = Vector3.zero;
        this._opponentVehModel.transform.localRotation = Quaternion.identity;
        // Looked up again on every fill so the cached animators belong to the current models;
        // StartAnim writes to them.
        this._playerAnimator = this._playerVehModel.GetComponentInChildren<Animator>();
        this._opponentAnimator = this._opponentVehModel.GetComponentInChildren<Animator>();
    }

    public void FillSelf(GameplayResultData grData)
    {
        this._playerProfile = this.GetVehicleBuildProfileFromEvent(Env.play.currentEvent.playerVBP);
        this._opponentProfile = this.GetVehicleBuildProfileFromEvent(Env.play.currentEvent.opponentVBP);
        this.Fill();
        this.StartAnim(grData);
        // Only the winning side gets particles; if that side's object is unassigned nothing is
        // enabled, because the else branch also needs playerWin to be false.
        if (this.playerWinParticles && grData.playerWin)
        {
            this.playerWinParticles.SetActive(true);
        }
        else if (this.opponentWinParticles && !grData.playerWin)
        {
            this.opponentWinParticles.SetActive(true);
        }
    }

    public void FillSelf(Game.VehicleState playerVehicle, Game.VehicleState opponentVehicle)
    {
        Game.PlayRules opponentPlayInfo = null;
        // Opponent customization is read against play rules: PVE builds fresh default rules from
        // the game reference, any other event type reuses the stored PVP opponent state.
        if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVE)
        {
            opponentPlayInfo = new Game.PlayRules(Env.play.reference, Env.ids.gameRefCode, Game.PlayRules.Profile.DefaultServerUnsynced());
        }
        else
        {
            opponentPlayInfo = Env.play.currentEvent.pvp_opponentState;
        }
        this._playerProfile = VehicleBuilder.FillProfileWithCustomizationData(playerVehicle, new VehicleBuildProfile { context = VehicleBuildProfile.Context.PostRace, vehicleModelId = playerVehicle.vehicle.model });
        this._opponentProfile = VehicleBuilder.FillProfileWithCustomizationData(opponentVehicle, new VehicleBuildProfile { context = VehicleBuildProfile.Context.PostRace, vehicleModelId = opponentVehicle.vehicle.model }, opponentPlayInfo);
        this.Fill();
    }

    /// <summary>
    /// With isAnimFirst set to true the winner gets the A variant: a player win sends WinLeftA (3)
    /// to the player and Lose (5) to the opponent, a loss sends Lose (5) and WinRightA (1).
    /// </summary>
    private void StartAnim(GameplayResultData grData)
    {
        int nameHash = Animator.StringToHash("win_lose");
        bool isAnimFirst = true;
        if (grData.playerWin)
        {
            this._playerAnimator.SetInteger(nameHash, !isAnimFirst ? ((int) WinLoseAnims.WinLeftB) : ((int) WinLoseAnims.WinLeftA));
            this._opponentAnimator.SetInteger(nameHash, (int) WinLoseAnims.Lose);
        }
        else
        {
            this._playerAnimator.SetInteger(nameHash, (int) WinLoseAnims.Lose);
            this._opponentAnimator.SetInteger(nameHash, !isAnimFirst ? ((int) WinLoseAnims.WinRightB) : ((int) WinLoseAnims.WinRightA));
        }
    }

    /// <summary>
    /// These integers are what the win_lose parameter receives, so renumbering them changes what
    /// the animators see.
    /// </summary>
    private enum WinLoseAnims
    {
        WinRightA = 1,
        WinRightB = 2,
        WinLeftA = 3,
        WinLeftB = 4,
        Lose = 5
    }
}
