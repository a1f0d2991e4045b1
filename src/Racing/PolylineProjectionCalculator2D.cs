/*
 * Measures how far a position has got along a polyline, as a 0–1 fraction of its length, using
 * only the XZ plane. SetPolyline turns each pair of consecutive points into a SegmentInfo holding
 * start, unit direction and length, and sums the lengths. CalcProgress checks segments in order
 * and takes the first one whose projection of the position falls within it. If none does, it takes
 * the segment whose projection overshoots an end least. It then adds the lengths of all earlier
 * segments to the distance along the chosen one.
 */
using UnityEngine;

namespace Racing
{
    public class PolylineProjectionCalculator2D : IPolylineProjectionCalculator
    {
        public PolylineProjectionCalculator2D(Vector3[] polyline)
        {
            SetPolyline(polyline);
        }

        public void SetPolyline(Vector3[] polyline)
        {
            // Reset first, so a null or single-point polyline leaves no segments and zero length,
            // which makes CalcProgress return 1.
            _segments = null;
            _pathDistance = 0f;

            if (polyline != null && polyline.Length > 1)
            {
                _segments = new SegmentInfo[polyline.Length - 1];

                for (int index = 1; index < polyline.Length; ++index)
                {
                    // Y is dropped; only X and Z count toward lengths and projections.
                    Vector2 start = new Vector2(polyline[index - 1].x, polyline[index - 1].z);
                    Vector2 end = new Vector2(polyline[index].x, polyline[index].z);

                    SegmentInfo segment = new SegmentInfo();
                    _pathDistance += segment.Set(start, end);

                    _segments[index - 1] = segment;
                }
            }
        }

        /// <summary>
        /// For points (0,0,0), (10,0,0) and (10,0,10), total 20: the position (12,0,5) overshoots
        /// segment 0 by 2, making it the fallback, but it projects 5 along segment 1, which wins.
        /// The result is (10 + 5) / 20 = 0.75.
        /// </summary>
        public float CalcProgress(Vector3 position)
        {
            if (_pathDistance <= 0f)
            {
                return 1f;
            }

            int segmentIndex = -1;
            float segmentDistance = 0f;
            int fallbackSegmentIndex = -1;
            float fallbackDistanceError = 9999f;

            Vector2 pos2d = new Vector2(position.x, position.z);

            for (int index = 0; index < _segments.Length; ++index)
            {
                // A zero-length segment has no direction to project onto.
                if (_segments[index].length <= 0f)
                {
                    continue;
                }

                float projDistance = 0f;
                if (_segments[index].ProjectPosition(pos2d, out projDistance))
                {
                    segmentIndex = index;
                    segmentDistance = projDistance;
                    break; // found segment
                }

                // Negative means before the segment start and positive means past its end; the
                // smallest overshoot becomes the fallback, snapped to the nearer end.
                float distanceError = projDistance > 0 ? projDistance - _segments[index].length : projDistance;
                if (Mathf.Abs(distanceError) < Mathf.Abs(fallbackDistanceError))
                {
                    fallbackSegmentIndex = index;
                    fallbackDistanceError = distanceError;
                    segmentDistance = distanceError > 0 ? _segments[index].length : 0f;
                }
            }

            // If nothing was hit and no overshoot was under 9999, the index is -1, the loop adds
            // nothing and progress is 0.
            int resultSegment = (segmentIndex >= 0) ? segmentIndex : fallbackSegmentIndex;
            float distanceFromStart = 0f;
            for (var i = 0; i < resultSegment; ++i)
            {
                distanceFromStart += _segments[i].length;
            }

            distanceFromStart += segmentDistance;

            return Mathf.Clamp01(distanceFromStart / _pathDistance);
        }

        /// <summary>
        /// A segment stored as start point, unit direction and length.
        /// </summary>
        class SegmentInfo
        {
            public float length = 0f;
            public Vector2 start = Vector2.zero;
            public Vector2 direction = Vector2.zero;

            public Vector2 end { get { return start + length * direction; } }

            /// <summary>
            /// Returns the length measured before normalising, so callers can sum segment lengths.
            /// </summary>
            public float Set(Vector2 startP, Vector2 endP)
            {
                start = startP;
                direction = endP - start;
                length = direction.magnitude;
                direction.Normalize();

                return length;
            }

            public bool ProjectPosition(Vector2 pos2d, out float projDistance)
            {
                var playerPos = pos2d - start;
                // Signed distance along the segment from start to the foot of the perpendicular.
                projDistance = Vector2.Dot(playerPos, direction);

                var result = projDistance >= 0f && projDistance <= length;
                return result;
            }

            public bool ProjectPosition(Vector2 pos2d, out float projDistance, out float toLineDistance)
            {
                var playerPos = pos2d - start;
                projDistance = Vector2.Dot(playerPos, direction);

                var time = playerPos.sqrMagnitude;
                // Pythagoras on the squared distance from start and the squared projection; Min
                // keeps the difference from going negative through rounding.
                toLineDistance = Mathf.Sqrt(time - Mathf.Min(time, projDistance * projDistance));

                var result = projDistance >= 0f && projDistance <= length;
                return result;
            }

            public bool ProjectPosition(Vector3 pos, out float projDistance, out float toLineDistance)
            {
                // Flattens to XZ, as SetPolyline does.
                var pos2d = new Vector2(pos.x, pos.z);
                return ProjectPosition(pos2d, out projDistance, out toLineDistance);
            }
        }

        private SegmentInfo[] _segments;
        private float _pathDistance;
    }
}
