/*
 * Builds a flat ribbon mesh along a chain of cubic Bezier segments defined by child BezierNode
 * objects, and shows it between two race map events. The code runs in the editor too. RecreateNow
 * rebuilds the nodes from NodePrefab, and the mesh is rebuilt every frame in edit mode but during
 * play only when RecalculateLineNow is set. Each segment between consecutive nodes takes the node,
 * its next lever, the following node's previous lever and that node. Update then decides
 * visibility from both events and feeds the line's own material instance its visible length and,
 * during play, an alpha from the race map.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BezierLine : MonoBehaviour
{
	private const float GLOBAL_SCALE = 0.00277f;		

	public bool RecreateNow = false;
	public bool RecalculateLineNow = false;
	
	/// <summary>
	/// Read only by CreateNodes when RecreateNow is set; changing it alone does not add or remove
	/// nodes.
	/// </summary>
	public int NodesCount = 3;
	/// <summary>
	/// Curve samples per segment, clamped to 3..40 on every Update.
	/// </summary>
	public int SegsCount = 16;
	public GameObject NodePrefab;
	public Material LineMaterial;
	public float LineWidth = 1.0f;
	/// <summary>
	/// Clamped to 0.001..1 and passed to the shader as _VisLen.
	/// </summary>
	public float VisibleLength = 1.0f;
	
	[HideInInspector]
	public List<BezierNode> AllNodes = new List<BezierNode>();

	private MeshFilter _mFilter;
	private MeshRenderer _mRenderer;
	private Mesh _lineMesh;
	public RaceMapGameEvent EventFrom;
	public RaceMapGameEvent EventTo;

	void Awake()
	{
		_mRenderer = gameObject.GetComponent<MeshRenderer>();
		if(null == _mRenderer)
		{
			_mRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		
		_mRenderer.castShadows = false;
		_mRenderer.receiveShadows = false;
		
		// A per-line copy, so the later SetFloat and SetColor calls on sharedMaterial change only
		// this line.
		_mRenderer.material = Instantiate(LineMaterial) as Material;
		
		_mFilter = gameObject.GetComponent<MeshFilter>();
		if(null == _mFilter)
		{
			_mFilter = gameObject.AddComponent<MeshFilter>();
		}
		
		// Makes the first Update in play mode build the mesh once.
		RecalculateLineNow = true;
	}

	void CreateNodes()
	{
		for(int i = 0; i < NodesCount; ++i)
		{
			GameObject obj = Instantiate(NodePrefab) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			AllNodes.Add(obj.GetComponent<BezierNode>());
		}
	}

	void DestroyAllNodes()
	{
		if(CheckValideNodesArray())
		{
			for(int i = 0; i < AllNodes.Count; ++i)
			{
				// DestroyImmediate works in edit mode as well. If any entry is null, nothing is
				// destroyed, but the list is still replaced by an empty one.
				DestroyImmediate(AllNodes[i].gameObject);
			}
		}
		AllNodes = new List<BezierNode>();
	}

	bool CheckValideNodesArray()
	{
		if(null == AllNodes) return false;
		
		for(int n = 0; n < AllNodes.Count; ++n)
		{
			if(null == AllNodes[n]) return false;	
		}
		return true;
	}

	void Update()
	{
		SegsCount = Mathf.Clamp(SegsCount, 3, 40);
		
		if(RecreateNow)
		{
			RecreateNow = false;
			DestroyAllNodes();
			CreateNodes();
		}
		
		// In the editor the line is rebuilt each frame so that moving a node or lever shows
		// immediately.
		if(RecalculateLineNow || !Application.isPlaying)
		{
			RecalculateLineNow = false;			
			if(CheckValideNodesArray())
			{
				RecreateLine();
			}
		}

		// The line is visible only if both events are set and both need a Bezier. If either one is
		// PVP, the other must also be in the current tier.
		bool isVisible = true;
		if(Application.isPlaying)
		{
			if (null == EventFrom)
			{
				isVisible = false;
			}
			else if(null == EventTo)
			{
				isVisible = false;
			}
			else
			{
				isVisible = EventFrom.IsEventNeedBezier && EventTo.IsEventNeedBezier;
			}

			if (isVisible)
			{
				if (EventFrom.IsPVP && !EventTo.IsCurrentTier)
				{
					isVisible = false;
				}
				if (EventTo.IsPVP && !EventFrom.IsCurrentTier)
				{
					isVisible = false;
				}
			}


			if(_mRenderer.enabled != isVisible)
			{
				_mRenderer.enabled = isVisible;
			}
		}else
		{
			// Outside play mode the line is always drawn so it can be edited.
			if(!_mRenderer.enabled) _mRenderer.enabled = true;
		}
		
		if (_mRenderer.enabled)
		{
			VisibleLength = Mathf.Clamp(VisibleLength, 0.001f, 1.0f);
			
			_mRenderer.sharedMaterial.SetFloat("_VisLen", VisibleLength );
			
			if( Application.isPlaying)
				_mRenderer.sharedMaterial.SetColor( "_Color", new Color(1.0f, 1.0f, 1.0f, UIManager.GUIManager.RaceMap.GetVisibleWeight()) );
		}
	}
	
	/// <summary>
	/// This is the cubic Bernstein form (1-t)^3 p0 + 3t(1-t)^2 p1 + 3t^2(1-t) p2 + t^3 p3. At t=0
	/// it gives p0 and at t=1 it gives p3. At t=0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
	/// </summary>
	public static Vector3 GetSplinePoint (Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3,float step){
    float t = step;
    float tt = t*t;
    float ttt = tt*t;
    float u    = 1.0f - t;
    float uu   = u*u;
    float uuu  = uu * u;
		
    Vector3 p = uuu * p0;
    p       += 3 * t * uu * p1;
    p       += 3 * tt * u * p2;
    p       += ttt * p3;
		
    return p;

   }
	
	void RecreateLine()
	{
		List<Vector3> mdlPoints = new List<Vector3>();
		
		for(int n = 0; n < (AllNodes.Count - 1); ++n)
		{
			Vector3 p0 = AllNodes[n].GetNodePosition();
			Vector3 p1 = AllNodes[n].GetNextLeverPosition();
			Vector3 p2 = AllNodes[n + 1].GetPrevLeverPosition();
			Vector3 p3 = AllNodes[n+1].GetNodePosition();
			
			float inc = 1.0f / (float)SegsCount;
			// Later segments skip t=0 because it equals the previous segment's end node. N nodes
			// give (N-1)*SegsCount+1 points, for example 3 nodes at 16 segments give 33.
			int startIdx = (n == 0) ? 0 : 1;
			for(int i = startIdx; i <= SegsCount; ++i)
			{
				Vector3 pi = GetSplinePoint(p0, p1, p2, p3, inc * i);
                mdlPoints.Add( pi );
			}
		}
		
		Mesh mesh = new Mesh();
		// With fewer than 3 points, for example with fewer than two nodes, the mesh stays empty.
		if (2 < mdlPoints.Count)
		{
			// Two vertices (left, right) per point, and six indices for the two triangles of each
			// quad between neighbouring points.
			Vector3[] vertices = new Vector3[mdlPoints.Count * 2];
			Vector2[] uvs = new Vector2[mdlPoints.Count * 2];
			int[] triangles = new int[(mdlPoints.Count - 1) * 6];
			
			for (int i = 0; i < mdlPoints.Count; ++i)
			{
				Vector3 curPoint = mdlPoints[i];
				Vector3 prevPoint;
				Vector3 nextPoint;
				if (0 == i)
				{
					nextPoint = mdlPoints[i + 1];
					// The end points mirror their single neighbour to make a phantom point, so
					// both directions are defined there.
					prevPoint = 2.0f * curPoint - nextPoint;
				}
				else if (mdlPoints.Count - 1 == i)
				{
					prevPoint = mdlPoints[i - 1];
					nextPoint = 2.0f * curPoint - prevPoint;
				}
				else
				{
					nextPoint = mdlPoints[i + 1];
					prevPoint = mdlPoints[i - 1];
				}
				
                Vector3 left;
				Vector3 right;					
				float px = (float)i / (float)(mdlPoints.Count - 1);
				// The half-width factor runs from 0.5 at the ends to 0.75 in the middle. With
				// LineWidth 1 the offset is 9.5 at the ends and 14.25 at the centre.
				float ww = (Mathf.Min(px, 1 - px)) * 0.5f + 0.5f;
				FindFourLinePoints(prevPoint, curPoint, nextPoint, out left, out right, LineWidth * ww * 19.0f );
				
				vertices[i * 2] = left;
				vertices[i * 2 + 1] = right;
				
				// U runs from 0 to 1 along the line, and V is 0 on the left edge and 1 on the
				// right.
				float u = (float)i / (float)(mdlPoints.Count - 1);
				uvs[i * 2] = new Vector2(u, 0.0f);
				uvs[i * 2 + 1] = new Vector2(u, 1.0f);
			}
			
			for (int i = 0; i < mdlPoints.Count - 1; ++i)
			{
				int curQuadTriIndex = i * 6;
				int curQuadStartVertIndex = i * 2;
				// Vertex a=2i is left and a+1 is right; the quad is split into triangles (a, a+2,
				// a+1) and (a+1, a+2, a+3).
				triangles[curQuadTriIndex] = curQuadStartVertIndex; 
				triangles[curQuadTriIndex + 1] = curQuadStartVertIndex + 2; 
				triangles[curQuadTriIndex + 2] = curQuadStartVertIndex + 1; 
				triangles[curQuadTriIndex + 3] = curQuadStartVertIndex + 1; 
				triangles[curQuadTriIndex + 4] = curQuadStartVertIndex + 2; 
				triangles[curQuadTriIndex + 5] = curQuadStartVertIndex + 3;
			}
			
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.uv = uvs;
		}			
		
		if(null != _lineMesh)
		{
			// Frees the previous mesh; Unity allows Destroy only in play mode, so DestroyImmediate
			// is used in the editor.
			if(Application.isPlaying) Destroy(_lineMesh); else DestroyImmediate(_lineMesh);
		}
		_lineMesh = mesh;
		_mFilter.mesh = mesh;
	}
	
	/// <summary>
	/// The offset is the averaged perpendicular of the incoming and outgoing directions in the XY
	/// plane only, so the ribbon lies flat in local XY. Opposite directions cancel to zero width.
	/// </summary>
	void FindFourLinePoints(Vector3 prevPoint, Vector3 curPoint, Vector3 nextPoint, out Vector3 p1, out Vector3 p2, float lineWidth)
	{
		Vector3 dirPrev = curPoint - prevPoint;
		dirPrev.Normalize();
		
		Vector3 dirNext = nextPoint - curPoint;
		dirNext.Normalize();
		
		Vector3 norPrev = new Vector3(-dirPrev.y, dirPrev.x, 0.0f);
		Vector3 norNext = new Vector3(-dirNext.y, dirNext.x, 0.0f);
		
		Vector3 avgNor = (norPrev + norNext) * 0.5f;
		avgNor.Normalize();
		avgNor *= lineWidth;
		
		p1 = curPoint + avgNor;
		p2 = curPoint - avgNor;
	}
}
