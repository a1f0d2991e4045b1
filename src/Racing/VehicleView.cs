using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The look of a vehicle base: a bike model brings its own placement of the base's named parts
	/// (wheels, rider, camera dummies ...), which is copied onto the base.
	/// </summary>
	public class VehicleView : MonoBehaviour
	{
		/// <summary>
		/// Every transform under this vehicle that has a namesake under the model instance takes
		/// the namesake's local position, and its local rotation too when withRotations is set.
		/// The first namesake found counts; a null instance changes nothing.
		/// </summary>
		public void ReplaceTransformOffsetsFromInstance(GameObject instance, bool withRotations)
		{
			if (instance == null)
			{
				return;
			}

			Dictionary<string, Transform> offsets = new Dictionary<string, Transform>();
			foreach (Transform t in instance.GetComponentsInChildren<Transform>(true))
			{
				if (t != instance.transform && !offsets.ContainsKey(t.name))
				{
					offsets.Add(t.name, t);
				}
			}

			foreach (Transform t in GetComponentsInChildren<Transform>(true))
			{
				Transform source;
				if (t == transform || !offsets.TryGetValue(t.name, out source))
				{
					continue;
				}

				t.localPosition = source.localPosition;
				if (withRotations)
				{
					t.localRotation = source.localRotation;
				}
			}
		}
	}
}
