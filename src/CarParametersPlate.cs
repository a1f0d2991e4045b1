/*
 * Fills four stat bars for a vehicle, optionally previewing an upgrade, and swings the bars and
 * their background in or out by rotating their offset transforms about y. Init reads stats from
 * Env.play.info and passes them to each CarParameterPlate. Update drives the swing from
 * rotateStage and the direction in _inShowProcess, which ShowByRotating, HideByRotating or the
 * Switch flag start. Show and Hide only toggle the camera object.
 */
using UnityEngine;
using Game;

public class CarParametersPlate : MonoBehaviour {
    public CarParameterPlate PowerPlate;
    public CarParameterPlate WeightPlate;
    public CarParameterPlate GripPlate;
    public CarParameterPlate ControlPlate;

    public Transform PowerOffset;
    public Transform WeightOffset;
    public Transform GripOffset;
    public Transform ControlOffset;

    public Transform BackgroundOffset;

    public int RatingDelta { get; private set; }

    private float rotateStage;
    /// <summary>
    /// Direction of the running swing: 1 in, -1 out, 0 idle.
    /// </summary>
    private int _inShowProcess;

    public Camera OwnCamera;
    public bool Switch;

    public float _rotatingSpeed = 1.5f;

    void Awake() {
        rotateStage = 0.5f;
        _inShowProcess = 0;
        RatingDelta = 0;
    }

    public void Init(VehicleRef vehicle, VehiclePartRef upgrade) {
        // A vehicle that is not owned falls back to its default state.
        var vehicleState = Env.play.info.GetOwnedVehicleState(vehicle);
        if (vehicleState == null)
            vehicleState = Env.play.info.GetDefaultVehicleState(vehicle);

        var carStats = Env.play.info.GetVehicleStats(vehicleState, StatsContext.UI);

        RatingDelta = 0;

        if (upgrade != null) {
            // With an upgrade, the plates animate from the current stat to the stat plus the
            // upgrade delta, and RatingDelta keeps the upgrade's rounded rating change.
            var upgStats = Env.play.info.GetVehicleStatsDeltaForSpecifiedUpgrade(vehicleState, upgrade);

            // Full scale is 110% of the stat's maximum, so a maxed stat fills about 91% of the
            // bar; for example, PowerMax 200 gives 220. Weight passes true so that a lower weight
            // shows in the good color.
            PowerPlate.SetValues(Mathf.RoundToInt(carStats.PowerMax * 1.1f), Mathf.RoundToInt(carStats.Power), Mathf.RoundToInt(carStats.Power + upgStats.Power), false,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "POWER:"));
            WeightPlate.SetValues(Mathf.RoundToInt(carStats.WeightMax * 1.1f), Mathf.RoundToInt(carStats.Weight), Mathf.RoundToInt(carStats.Weight + upgStats.Weight), true,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "WEIGHT:"));
            GripPlate.SetValues(Mathf.RoundToInt(carStats.GripMax * 1.1f), Mathf.RoundToInt(carStats.Grip), Mathf.RoundToInt(carStats.Grip + upgStats.Grip), false,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "GRIP:"));
            ControlPlate.SetValues(Mathf.RoundToInt(carStats.SuspensionMax * 1.1f), Mathf.RoundToInt(carStats.Suspension), Mathf.RoundToInt(carStats.Suspension + upgStats.Suspension), false,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "CONTROL:"));
            RatingDelta = Mathf.RoundToInt(upgStats.Rating);
        } else {
            // Without an upgrade, old and new are equal, so no change segment shows and
            // RatingDelta stays 0.
            PowerPlate.SetValuesImmediate(Mathf.RoundToInt(carStats.PowerMax * 1.1f), Mathf.RoundToInt(carStats.Power), Mathf.RoundToInt(carStats.Power), false,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "POWER:"));
            WeightPlate.SetValuesImmediate(Mathf.RoundToInt(carStats.WeightMax * 1.1f), Mathf.RoundToInt(carStats.Weight), Mathf.RoundToInt(carStats.Weight), true,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "WEIGHT:"));
            GripPlate.SetValuesImmediate(Mathf.RoundToInt(carStats.GripMax * 1.1f), Mathf.RoundToInt(carStats.Grip), Mathf.RoundToInt(carStats.Grip), false,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "GRIP:"));
            ControlPlate.SetValuesImmediate(Mathf.RoundToInt(carStats.SuspensionMax * 1.1f), Mathf.RoundToInt(carStats.Suspension), Mathf.RoundToInt(carStats.Suspension), false,
                                 Zenmetor.Localization.Strings.GetParticularString("Bike parameter", "CONTROL:"));
        }
    }

    void Update() {
        // Switch is honoured only while no swing runs. It shows when rotateStage is below 0.5 and
        // hides otherwise, then clears itself.
        if (_inShowProcess == 0 && Switch == true) {
            Switch = false;
            if (rotateStage < 0.5f)
                ShowByRotating();
            else HideByRotating();
        }

        if (_inShowProcess == 0) {
            return;
        }

        // With the default speed of 1.5, a full swing takes about 0.67 s.
        var delta = Time.deltaTime * _rotatingSpeed * _inShowProcess;
        float newRotateStage = Mathf.Clamp01(rotateStage + delta);
        // Once the clamp holds rotateStage at 0 or 1, the stage stops changing and the swing ends.
        if (!Mathf.Approximately(rotateStage, newRotateStage)) {
            rotateStage = newRotateStage;

            const float MAXOFFSET = 110f;
            float relativeOffset = MAXOFFSET * rotateStage + 0f * (1f - rotateStage);

            float curAngle = 0f;

            // Each bar's angle is 110 minus its scaled offset, clamped, so bars with bigger
            // multipliers settle first. At stage 0.5 the angles are power 55, weight 38.5, grip
            // 16.5 and control 0. The background turns by the negated angle.
            curAngle = MAXOFFSET - Mathf.Clamp(relativeOffset * 1f, 0f, MAXOFFSET);
            BackgroundOffset.localRotation = Quaternion.Euler(new Vector3(0f, -curAngle, 0f));
            PowerOffset.localRotation = Quaternion.Euler(new Vector3(0f, curAngle, 0f));

            curAngle = MAXOFFSET - Mathf.Clamp(relativeOffset * 1.3f, 0f, MAXOFFSET);
            WeightOffset.localRotation = Quaternion.Euler(new Vector3(0f, curAngle, 0f));

            curAngle = MAXOFFSET - Mathf.Clamp(relativeOffset * 1.7f, 0f, MAXOFFSET);
            GripOffset.localRotation = Quaternion.Euler(new Vector3(0f, curAngle, 0f));

            curAngle = MAXOFFSET - Mathf.Clamp(relativeOffset * 2.2f, 0f, MAXOFFSET);
            ControlOffset.localRotation = Quaternion.Euler(new Vector3(0f, curAngle, 0f));
        } else {
            _inShowProcess = 0;
        }
    }

    public void Show() {
        OwnCamera.gameObject.SetActive(true);
    }

    public void Hide() {
        OwnCamera.gameObject.SetActive(false);
    }

    public void ShowByRotating() {
        rotateStage = 0f;
        _inShowProcess = 1;
        // Calling Update directly applies the first step in the same frame.
        Update();
    }

    public void HideByRotating() {
        rotateStage = 1f;
        _inShowProcess = -1;
        Update();
    }
}
