/*
 * Draws random values shaped by an AnimationCurve. The range 0 to 1 is cut into precission
 * segments, and each segment gets a weight from the curve. A lookup table then repeats each
 * segment index as many times as its weight, so Random can pick a table entry uniformly and return
 * that segment's start.
 */
using UnityEngine;
using System;

public class RandomizeCurve {

	private AnimationCurve _curve;
	private int[] _randomMap;
	private int _precission = 20; //k of curve segments
	private int _segmentRange = 40; //k of retrieved random translation in whole range


    public RandomizeCurve(AnimationCurve curve, int precission)
	{
	    _curve = curve;
	    _precission = precission;	

		// Only zero is rejected here; a negative value fails later, when the segment array is
		// allocated.
		if(precission == 0)
		{
			throw new Exception("Invalid precission value : " + precission);
		}

		BuildSegments();
	}
	
	private void BuildSegments()
	{
		int[] segs = new int[_precission];

	    var randomMapSize = 0;

		for(int i=0;i < _precission; i++)
		{
		    // The weight is the curve's mean at both segment ends times 40, clamped at 0 and
		    // rounded up. Example: a constant 0.5 gives 20 entries per segment. A curve at or
		    // below zero everywhere leaves the table empty, and Random then throws.
		    var value = (_curve.Evaluate((float) i/_precission) +
		                 _curve.Evaluate((float) (i + 1)/_precission))/2;
		    segs[i] = Mathf.CeilToInt(Mathf.Clamp(value*_segmentRange, 0, float.PositiveInfinity));
		    randomMapSize += segs[i];
		}

		_randomMap = new int[randomMapSize];

		int j = 0;
		for(int i=0;i < segs.Length; i++)
		{
			for(int k=0;k < segs[i]; k++)
			{
			    _randomMap[j++] = i;
			}	
		}
			
	}

	public float Random()
	{
	    // Rounding makes the first and last table entries come up about half as often as the
	    // others.
	    var index = Mathf.RoundToInt(UnityEngine.Random.value*(_randomMap.Length - 1));
	    var inSegmentPoint = _randomMap[index];
	    return (float)inSegmentPoint/(float)_precission;
	}
}
