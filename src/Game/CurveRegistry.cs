/*
 * A ScriptableObject asset holding a serializable list of references, each carrying an
 * AnimationCurve.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Game {
	[Serializable]
	public class CurveRef :EntityRef {
		public AnimationCurve curve;
	}
	public class CurveRegistry : ScriptableObject {

		public List<CurveRef> curves;

	}
}
