/*
 * SetPolyline supplies the points that CalcProgress measures a position against.
 */
using UnityEngine;

namespace Racing
{
	public interface IPolylineProjectionCalculator
	{
		void SetPolyline(Vector3[] polyline);

		float CalcProgress(Vector3 position);
	}
}
