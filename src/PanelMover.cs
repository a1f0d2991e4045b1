/*
 * Moves this object's local position between DefaultOffset and SecondOffset, either at once or
 * over a given number of seconds along a chosen easing curve. The two MoveTo methods set a
 * normalized Step, its direction and speed, and enable the component. Each frame, Update advances
 * Step and UpdatePosition eases it, blends the two offsets and disables the component once Step
 * passes 0 or 1. The inspector flags GoToDefaultPosition and GoToSecondPosition snap to an end at
 * once, but they are only read while the component is enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PanelMover : MonoBehaviour
{
    public Vector3 DefaultOffset;

    public MoveType defMoveType;
    public Vector3 SecondOffset;
    public MoveType secondMoveType;

    float Step;
    float Speed = 1.0f;
    int MoveDirection;

    bool InMove;

    public bool GoToDefaultPosition;
    public bool GoToSecondPosition;

	
	/// <summary>
	/// Starts disabled, so Update, and with it the two inspector flags, only runs after a timed
	/// move enables the component.
	/// </summary>
	void Awake () 
    {
        enabled = false;
        MoveDirection = 0;
        Step = 0.0f;
        InMove = false;
	}

    public void MoveToSecondPositionByMessage(float duration)
    {
        MoveToSecondPosition(duration);
    }

    public void MoveToSecondPosition(float duration = 0.0f)
    {
        // Durations under 0.001 snap straight to the end, which also avoids dividing by zero when
        // Speed is computed.
        if (duration < 0.001f)
        {
            transform.localPosition = SecondOffset;
            Step = 0.0f;
            enabled = false;
            InMove = false;
            return;
        }
        // Step covers 0 to 1 in duration seconds; for example, 0.5 s gives Speed 2.
        Speed      = 1.0f / duration;
        MoveDirection = 1;
        enabled       = true;
        InMove = true;
        Step          = 0.0f;
    }

    public void MoveToDefaultPositionByMessage(float duration)
    {
        MoveToDefaultPosition(duration);
    }

    public void MoveToDefaultPosition(float duration = 0.0f)
    {
        if (duration < 0.001f)
        {
            transform.localPosition = DefaultOffset;
            Step = 0.0f;
            enabled = false;
            InMove = false;
            return;
        }
        Speed      = 1.0f / duration;
        MoveDirection = -1;
        enabled       = true;
        InMove = true;
        // The move back starts at 1 and counts down, because Step 1 is the SecondOffset end of the
        // blend.
        Step          = 1.0f;
    }

    void Update()
    {
        if (GoToDefaultPosition)
        {
            GoToDefaultPosition = false;
            MoveToDefaultPosition(0.0f);
        }
        if (GoToSecondPosition)
        {
            GoToSecondPosition = false;
            MoveToSecondPosition(0.0f);
        }

        Step += MoveDirection * Time.deltaTime * Speed;

        UpdatePosition();
    }

    void UpdatePosition()
    {
        if (!InMove)
            return;

        float tNorm = Mathf.Clamp01(Step);
        // Any direction below 1, both -1 and 0, uses defMoveType, so the move back eases with the
        // default curve.
        MoveType tMT = MoveDirection < 1 ? defMoveType : secondMoveType;
        switch (tMT)
        {
            // Squared raises t to the fourth power (0.5 becomes 0.0625), and SquaredRoot takes the
            // fourth root (0.5 becomes about 0.84). Linear has no case and leaves t unchanged.
            case MoveType.Squared:
                tNorm *= tNorm;
                tNorm *= tNorm;
                break;

            case MoveType.SquaredRoot:
                tNorm = Mathf.Sqrt(Mathf.Sqrt(tNorm));
                break;

            // Sin eases out (fast start) and Cos eases in (slow start); both map 0 to 0 and 1 to
            // 1.
            case MoveType.Sin:
                tNorm = Mathf.Sin((tNorm * Mathf.PI) * 0.5f);
                break;

            case MoveType.Cos:
                tNorm = 1 -(Mathf.Cos((tNorm * Mathf.PI) * 0.5f));
                break;                 
        }
        transform.localPosition = DefaultOffset * (1.0f - tNorm) + SecondOffset * tNorm;
        // The position above was already built from the clamped Step, so the last frame lands
        // exactly on the end. Clamping here then stops Update. InMove stays true.
        if (Step > 1.0f)
        {
            Step    = 1.0f;
            enabled = false;
        }
        if (Step < 0.0f)
        {
            Step    = 0.0f;
            enabled = false;
        }
    }

    public enum MoveType
    {
        Linear,
        Squared,
        SquaredRoot,
        Sin,
        Cos,
    }
}
