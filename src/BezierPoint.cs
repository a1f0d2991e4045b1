/*
 * Marks a scene object as one node of a Bezier path and draws a gizmo for it when asked.
 * DrawGizmos stores a color and raises a flag. The next OnDrawGizmos draws one shape chosen by
 * PointType, falling back to a per-type color if none was stored, then clears the flag.
 */
using UnityEngine;

public class BezierPoint : MonoBehaviour {


    public enum BezierPointType
    {
        Point,
        Lever,
        Target
    }

    public BezierPointType PointType;

    bool NeedDrawGizmos;
    System.Nullable<Color> _color;

    public void DrawGizmos(Color color)
    {
        _color = color;
        NeedDrawGizmos = true;
    }

    void OnDrawGizmos()
    {
        if (!NeedDrawGizmos)
        {
            return;
        }

        // The flag is cleared before drawing, so each DrawGizmos call yields a single draw until
        // it is called again.
        NeedDrawGizmos = false;

        switch (PointType)
        {
            case BezierPointType.Lever:
                Gizmos.color = _color.HasValue ? _color.Value : Color.white;
                Gizmos.DrawSphere(transform.position, 0.2f);
                break;
            case BezierPointType.Point:
                Gizmos.color = _color.HasValue ? _color.Value : Color.gray;
                Gizmos.DrawCube(transform.position, Vector3.one * 0.2f);
                break;
            case BezierPointType.Target:
                Gizmos.color = _color.HasValue ? _color.Value : Color.yellow;
                Gizmos.DrawSphere(transform.position, 0.2f);
                break;
        }
    }
}
