/*
 * Moves a Transform along a cubic Bezier curve that runs from its position at construction to
 * destPos. The constructor bows the curve sideways in the XZ plane by moving both inner control
 * points off the start-end line by the same perpendicular of length 5. SetCurveDirecton can
 * replace those points, and it derives a travel time from the sampled length and the speed.
 * GetPosition evaluates the curve for a parameter t.
 */
using UnityEngine;

public class BezierMover
{


    private struct SBezierCurve
    {
        public Vector3 p0;
        public Vector3 p1;
        public Vector3 p2;
        public Vector3 p3;
    }

    private SBezierCurve _curve;
    private float _speed;
    private float _time;
    private Vector3 _destPos = new Vector3(0f,0f,0f );
    private Vector3 _startPos = new Vector3(0f ,0f , 0f );

    private Transform _movingTransform;
    private float _elapsedTime;
    private float coef = 1f;
    public delegate void BezierMovingFinishedDelegate();
    public BezierMovingFinishedDelegate OnFinishMoving { private get; set; }




    public BezierMover(Vector3 destPos, float speed, Transform movingTransform
        , Vector3 directionPos)
    {

        _destPos = destPos;
        _startPos = movingTransform.position;
        _movingTransform = movingTransform;
        _speed = speed;
        _curve.p0 = movingTransform.position;
        _curve.p3 = _destPos;

        directionPos = directionPos + _startPos;

        // The first perpendicular is used for the dot-product side test and, when the offset lies
        // on its side, for the curve as well, with the same length of 5 as the opposite side.
        Vector3 perpVector = GetPerpVector(_startPos, _destPos, 5f, -1f);
        float dot = Vector3.Dot(perpVector, (_startPos - directionPos));
        // The first perpendicular is kept when it points away from the direction offset; otherwise
        // the other one is used, so the bow opens opposite directionPos. Example: start (0,0,0),
        // end (10,0,0) and offset (0,0,3) give a first perpendicular of (0,0,-5) and a dot of 15,
        // so it is kept.
        if(dot < 0)
        {
            perpVector = GetPerpVector(_startPos, _destPos, 5f, 1f);
        }


        // Only x and z are shifted, so p1 keeps the start height and p2 keeps the end height.
        _curve.p1 = new Vector3(perpVector.x + _startPos.x,_startPos.y,perpVector.z + _startPos.z);
        _curve.p2 = new Vector3(perpVector.x + _destPos.x,_destPos.y,perpVector.z + _destPos.z);


        float angle = Vector3.Angle(Vector3.right, directionPos) * 0.01745329f;
    }

    /// <summary>
    /// Puts both inner points at dir from the ends, then pulls them toward each other by half the
    /// start-end distance along world x. Example: start (0,0,0), end (10,0,0) and dir (0,0,4) give
    /// p1 = p2 = (5,0,4). A speed of zero makes _time infinite or NaN.
    /// </summary>
    public void SetCurveDirecton(Vector3 dir)
    {
        // set dir
        var pos1 = dir + _startPos;
        var pos2 = dir + _destPos;
        _curve.p1 = pos1;
        _curve.p2 = pos2;

        float dist = Vector3.Distance(_startPos, _destPos);
        Vector3 lenVect = new Vector3(dist / 2f, 0f, 0f);
        _curve.p1 += lenVect;
        _curve.p2 -= lenVect;
        _time = GetLength() / _speed;
    }

    /// <summary>
    /// This is the Bernstein form of the cubic: t=0 gives p0, t=1 gives p3, and t=0.5 gives
    /// (p0+3p1+3p2+p3)/8.
    /// </summary>
    private Vector3 CalculatePosition( SBezierCurve curve, float t )
	{
        return Mathf.Pow(1f - t, 3) * curve.p0
            + 3 * t * Mathf.Pow(1f - t, 2) * curve.p1
               + 3 * t * t * (1f - t) * curve.p2
               + Mathf.Pow(t, 3) * curve.p3;
    }

    public Vector3 GetPosition( float t )
    {
        return CalculatePosition( _curve,t );
    }

    /// <summary>
    /// Turns end-start a quarter turn in the XZ plane, with the sign of direction choosing the
    /// side, and scales x and z to lenght. Example: (0,0,0) to (10,0,0) with lenght 5 and direction
    /// 1 gives (0,0,5). Because end.y also enters the normalization, x and z reach the full lenght
    /// only when end.y is 0.
    /// </summary>
    public Vector3 GetPerpVector(Vector3 start,Vector3 end,float lenght,float direction)
    {
        Vector3 origlin = end - start;
        Vector3 perp = Vector3.zero;

        if(Mathf.Sign(direction) > 0)
        {
            perp = new Vector3(-origlin.z, end.y, origlin.x);
        }
        else
        {
            perp = new Vector3(origlin.z, end.y, -origlin.x);
        }

        perp = perp.normalized;
        return new Vector3(perp.x * lenght, end.y, perp.z * lenght);
    }

    public float GetCoef()
    {
        return coef;
    }

    public void Update()
    {
    }

    private void ImplMoving( float t )
    {
        Vector3 pos =  CalculatePosition( _curve, t );
        _movingTransform.position = pos;
    }

    public void DebugDraw() {
        // Gizmos draw only when called from a gizmo callback such as OnDrawGizmos.
        Gizmos.DrawSphere( _curve.p0 , 0.5f);
        Gizmos.DrawSphere( _curve.p1 , 0.5f);
        Gizmos.DrawSphere( _curve.p2 , 0.5f);
        Gizmos.DrawSphere( _curve.p3 , 0.5f);

    }

    /// <summary>
    /// Approximates arc length by summing the distances between about eleven samples taken at t
    /// steps of 0.1. No segment is added while the previous sample is the zero vector, and that
    /// includes the first sample.
    /// </summary>
    public float GetLength() {

        float length = 0;
        float t = 0.1f;
        Vector3 lastPos = Vector3.zero;
        for( float i = 0; i < 1.1f; i += t ) {
            float ti = 1 - i;

            float ti_3 = ti * ti * ti;
            float i_ti_2_3 = 3 * i * (ti * ti);
            float i_2_ti_3 = 3 * (i * i) * ti;
            float i_3 = i * i * i;
            Vector3 pos = Vector3.zero;
            pos.x = _curve.p0.x * ti_3 + i_ti_2_3 * _curve.p1.x + i_2_ti_3 * _curve.p2.x + i_3 * _curve.p3.x;
            pos.y = _curve.p0.y * ti_3 + i_ti_2_3 * _curve.p1.y + i_2_ti_3 * _curve.p2.y + i_3 * _curve.p3.y;
            pos.z = _curve.p0.z * ti_3 + i_ti_2_3 * _curve.p1.z + i_2_ti_3 * _curve.p2.z + i_3 * _curve.p3.z;
      
            if(lastPos != Vector3.zero) {
                length += Vector3.Distance(pos , lastPos);   
            }
            lastPos = pos;
        }
        
        return length;

    }
} 
