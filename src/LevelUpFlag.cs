/*
 * Builds a checkerboard flag mesh of 16 by 6 cells of 100 units, keeping only cells whose row plus
 * column is even, and splits each kept cell into 3 by 3 quads. While playing, its colour fades in
 * over three seconds. Setting UpdateMesh rebuilds the mesh, and that also works in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LevelUpFlag : MonoBehaviour 
{
	private const int ColsCount = 16;
	private const int RowsCount = 6;
	private const int CellSegs  = 3;
	private const float CellSize = 100f;
	
	public Material 	FlagMaterial;
	public Color 		FlagColor;
	
	private MeshRenderer _mRenderer;
	private MeshFilter	 _mFilter;
	
	public bool UpdateMesh = false;
	
	private float time = 0;
	
	private void Awake() 
	{
		_mRenderer = gameObject.GetComponent<MeshRenderer>();
		if (null == _mRenderer)
		{
			_mRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		_mRenderer.castShadows = false;
		_mRenderer.receiveShadows = false;
		// The renderer gets its own copy of the material, so the colour and fade changes below
		// affect only this flag.
		_mRenderer.material = Instantiate(FlagMaterial) as Material;
		_mRenderer.sharedMaterial.SetColor("_Color", FlagColor);
		
		_mFilter = gameObject.GetComponent<MeshFilter>();
		if (null == _mFilter)
		{
			_mFilter = gameObject.AddComponent<MeshFilter>();
		}
		_mFilter.mesh = CreateFlagMesh();
	}
	
	private Mesh CreateFlagMesh()
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Color> vColors = new List<Color>();
		List<int> triangles = new List<int>();
		
		float subCellSize = CellSize / CellSegs;
		
		float sizeW = ColsCount * CellSize;
		float sizeH = RowsCount * CellSize;
		float diag = Mathf.Sqrt(sizeW * sizeW + sizeH * sizeH);
		
		for (int row = 0; row < RowsCount; row++)
		{
			for (int col = 0; col < ColsCount; col++)
			{
				// 48 of the 96 cells pass this test, which gives 48 × 16 = 768 vertices.
				if ((col + row) % 2 == 0)
				{
					float cellX = CellSize * col;
					float cellY = CellSize * row;
					int firstIdx = vertices.Count;
					for (int croy = 0; croy <= CellSegs; croy++)
					{
						for (int crox = 0; crox <= CellSegs; crox++)
						{
							Vector3 v = new Vector3(cellX + subCellSize * crox,
						                        	cellY + subCellSize * croy,
						                        	0);
							vertices.Add(v);
							// The red channel holds the distance from the origin divided by the
							// flag's diagonal: 0 at corner (0,0) and 1 at (1600,600).
							float lengthPar = Vector3.Magnitude(v) / diag;
							vColors.Add(new Color(lengthPar, 0, 0, 0));
						}
					}
					for (int croy = 0; croy < CellSegs; croy++)
					{
						for (int crox = 0; crox < CellSegs; crox++)
						{
							// Vertices are stored row by row, 4 per row, so idx+4 is the vertex
							// above and idx+5 the one above and to the right; each quad becomes
							// two triangles that share idx.
							int idx = firstIdx + (croy * (CellSegs + 1) + crox);
							
							triangles.Add(idx + (CellSegs + 1) + 1);
							triangles.Add(idx + 1);
							triangles.Add(idx);
							
							triangles.Add(idx + (CellSegs + 1));
							triangles.Add(idx + (CellSegs + 1) + 1);
							triangles.Add(idx);

						}
					}
				}
			}
		}
		return new Mesh()
		{
			vertices = vertices.ToArray(),
			colors = vColors.ToArray(),
			triangles = triangles.ToArray()
		};	
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		if (UpdateMesh)
		{
			UpdateMesh = false;
			_mFilter.mesh = CreateFlagMesh();	
			_mRenderer.sharedMaterial.SetColor("_Color", FlagColor);
		}
		
		if (Application.isPlaying)
		{
			time += Time.deltaTime;
			Color c = FlagColor;
			// Alpha ramps linearly: after 1.5 s it is half of FlagColor's alpha, and from 3 s on
			// it is full.
			c.a *= Mathf.Clamp01(time / 3);
			_mRenderer.sharedMaterial.SetColor("_Color", c);
		}
	}
}
