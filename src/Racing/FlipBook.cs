using UnityEngine;

namespace Racing {
#region UV animation
/// An UV animation that flips a number of frames laid out on a tiled texture.
/** The UV flip animation works with 2 modes of texture frames layout: horizontal and vertical.

Computation is performed with uv coordinates that are in the 0...1 range, so one tile's
size is 1/tileCountHoriz by 1/tileCountVert in size.

This script computes which uv must be used to show the current tile and displays it.

Use it by setting the target material, the texture layout and the time taken by the whole flip cycle to complete.
*/
[ExecuteInEditMode] 
internal class FlipBook : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of a full pass over all tileCount frames.
	/// </summary>
	public float cycleTimeSec = 5f;
	
	/// <summary>
	/// Expected to be at most tileCountHoriz*tileCountVert, or the row index below goes negative.
	/// </summary>
	public int tileCount = 1;
	
	public int tileCountHoriz = 1;
	
	public int tileCountVert = 1;
	
	[SerializeField]
	public Material targetMaterial = null;
	
	private Vector2 m_scale;
	private Vector2 m_offset;
	
	private float m_tileTimeSec;
	private float m_timeElapsed;

	private int m_frameIndex;
	
	private void OnEnable()
	{
		if (null == targetMaterial)
		{
			Debug.LogWarning(GetType() + "[" + name + "]: must specify a material - disabling.");
			enabled = false;
			return;
		}
		if (null == targetMaterial.mainTexture)
		{
			Debug.LogWarning(GetType() + "[" + name + "]: must material must have a texture - disabling.");
			enabled = false;
			return;
		}
		m_timeElapsed = 0f;
		m_frameIndex = 0;
		
		var frameTex = targetMaterial.mainTexture;
		
		// Compute scaling of the texture.
		m_scale.x = 1.0f / tileCountHoriz;
		// For example a 4x2 grid gives a scale of (0.25, 0.5).
		m_scale.y = 1.0f / tileCountVert;
		targetMaterial.mainTextureScale = m_scale;
		
		// Compute offset for the first tile.
		m_offset.x = 0;
		// UV origin is at the bottom, so the first tile is in the top row; for 2 rows the y offset
		// is 0.5.
		m_offset.y = (tileCountVert-1) * m_scale.y;
		targetMaterial.mainTextureOffset = m_offset;
		
		// Compute the time coverage of a single tile.
		m_tileTimeSec = cycleTimeSec / tileCount;
	}
	
	private void Update () {
		
		// Accumulate elapsed time.
		m_timeElapsed += Time.deltaTime;
		
		// If an entire tile time has elapsed, display the next tile.
		if (m_timeElapsed >= m_tileTimeSec)
		{
			// Assucmulate elapsed time.
			m_timeElapsed -= m_tileTimeSec;
			
			// Compute current tile column and line coordinates.

			int frameCoordH = m_frameIndex % tileCountHoriz;
			// Rows are counted down from the top; with 4 columns, frame 5 is at column 1 of row 1
			// from the top, which is v = 0.
			int frameCoordV = tileCountVert - 1 - (m_frameIndex / tileCountHoriz) ;
			
			// Compute uv offset of the current frame.
			m_offset.x = frameCoordH * m_scale.x;
			m_offset.y = frameCoordV * m_scale.y;
			targetMaterial.mainTextureOffset = m_offset;
			// Cache the frame index for the next run.
			if (++m_frameIndex == tileCount)
				m_frameIndex = 0;
		}
		
	}

}
#endregion

}// namespace Racing
