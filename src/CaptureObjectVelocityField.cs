using UnityEngine;

/// <summary>
/// Puts its object into the motion blur's velocity pass: while enabled it is registered with
/// VelocityFieldMotionBlur, which, around drawing the velocity field, has it swap its renderer's
/// materials for the velocity capture material fed with this and the previous frame's matrices.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class CaptureObjectVelocityField : MonoBehaviour
{
	private Renderer _renderer;
	private Material[] _savedMaterials;
	private Material _captureMaterial;
	private Matrix4x4 _prevModel;
	private bool _hasPrev;

	void OnEnable()
	{
		_renderer = gameObject.GetComponent<Renderer>();
		VelocityFieldMotionBlur.RegisterObject(this);
	}

	void OnDisable()
	{
		VelocityFieldMotionBlur.DeregisterObject(this);
	}

	public void PreMotionRender(ref Matrix4x4 prevView, ref Matrix4x4 prevViewProjection)
	{
		if (null == _renderer || null == VelocityFieldMotionBlur.VelocityCaptureShader)
			return;
		if (null == _captureMaterial)
			_captureMaterial = new Material(VelocityFieldMotionBlur.VelocityCaptureShader);

		Matrix4x4 model = transform.localToWorldMatrix;
		if (!_hasPrev)
		{
			_prevModel = model;
			_hasPrev = true;
		}
		_captureMaterial.SetMatrix("_PrevMVP", prevViewProjection * _prevModel);
		_captureMaterial.SetMatrix("_PrevMV", prevView * _prevModel);
		_prevModel = model;

		_savedMaterials = _renderer.sharedMaterials;
		Material[] capture = new Material[_savedMaterials.Length];
		for (int i = 0; i < capture.Length; i++)
			capture[i] = _captureMaterial;
		_renderer.sharedMaterials = capture;
	}

	public void PostMotionRender()
	{
		if (null != _renderer && null != _savedMaterials)
			_renderer.sharedMaterials = _savedMaterials;
		_savedMaterials = null;
	}
}
