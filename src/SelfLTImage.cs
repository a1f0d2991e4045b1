/*
 * Keeps a child UITexture that draws a copy of ImageMaterial. In the editor, outside play mode,
 * Update creates or removes the child each frame according to ForceVisible, using
 * DestroyImmediate. In play mode, OnEnable creates the child and OnDisable destroys it with
 * Destroy. Both paths go through the same create method, and both clear the stored references
 * after destroying.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SelfLTImage : MonoBehaviour
{
    public Material ImageMaterial;
    public bool ForceVisible = true;
    
    GameObject _imageObject;
    UITexture _texture;

    /// <summary>
    /// Returns null whenever no child exists.
    /// </summary>
    public UITexture GetTexture()
    {
        return _texture;
    }

    void Update ()
    {
        // In play mode, the child's lifetime is handled by OnEnable and OnDisable, not here.
        if (Application.isPlaying)
            return;

        if (null == ImageMaterial)
            return;

        if (ForceVisible)
        {
            if (null == _imageObject)
                CreateImageObject();
        }
        else
        {
            if (null != _imageObject)
                DestroyImmediateImageObject();
        }
	}

    void OnDisable()
    {
        if (!Application.isPlaying)
            return;

        if (null != _imageObject)
            DestroyImageObject();
    }

    void OnEnable()
    {
        if (!Application.isPlaying)
            return;

        if (null == ImageMaterial)
            return;

        if (null == _imageObject)
            CreateImageObject();
    }

    void CreateImageObject()
    {
        _texture = NGUITools.AddChild<UITexture>(gameObject);
        _imageObject = _texture.gameObject;

        _imageObject.name = "Image_" + ImageMaterial.name;
        _imageObject.transform.localPosition = Vector3.zero;
        _imageObject.transform.localScale = Vector3.one;
        _imageObject.transform.localRotation = Quaternion.identity;
        _imageObject.layer = gameObject.layer;
        // Gives the texture its own copy of the material, so changes to it leave the shared asset
        // untouched.
        _texture.material = Instantiate(ImageMaterial) as Material;
    }

    void DestroyImageObject()
    {
        // Destroy runs at the end of the frame, but the references are cleared now so that a later
        // OnEnable builds a fresh child.
        Destroy(_imageObject);
        _texture = null;
        _imageObject = null;
    }

    void DestroyImmediateImageObject()
    {
        DestroyImmediate(_imageObject);
        _texture = null;
        _imageObject = null;
    }
}
