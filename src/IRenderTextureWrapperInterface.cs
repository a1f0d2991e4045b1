/*
 * Contract for wrapping a render texture: bind it to a material parameter or a global shader
 * parameter, or set it as the render target.
 */
using UnityEngine;

public interface IRenderTextureWrapperInterface
{
    void ApplyToMaterial(Material mat, string paramName);
    void ApplyToGlobal(string paramName);
    void SetAsDestination();
}
