/*
 * Keeps global shader keywords in line with the chosen override, in edit mode as well. Whenever
 * the value changes, Update disables the previous value's keyword and enables the current one.
 * OnDisable restores MINIMAL_SHADERS_OFF. OnEnable seeds the previous value with one that differs
 * from the current value, so the first Update always applies the keywords.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderOverrides : MonoBehaviour 
{
	public enum ShaderOverride
	{
		None,
		MinimalFragmentShader,
		MinimalVertexAndFragmentShader
	}
	public ShaderOverride overrides;

    private ShaderOverride _overrides;

    void OnEnable()
	{
        _overrides = (overrides == ShaderOverride.None) ? ShaderOverride.MinimalFragmentShader : ShaderOverride.None;
    }

    /// <summary>
    /// Indexed by the enum's int value, so the order here must match ShaderOverride.
    /// </summary>
    static readonly string[] KEYWORDS =
    {
		"MINIMAL_SHADERS_OFF",
		"MINIMAL_FRAGMENT_SHADER_ON",
		"MINIMAL_VERTEX_AND_FRAGMENT_SHADER_ON"
    };

    void OnDisable()
    {
        Shader.EnableKeyword(KEYWORDS[(int)ShaderOverride.None]);
        Shader.DisableKeyword(KEYWORDS[(int)ShaderOverride.MinimalFragmentShader]);
        Shader.DisableKeyword(KEYWORDS[(int)ShaderOverride.MinimalVertexAndFragmentShader]);
    }

    void Update() 
	{
		if (_overrides != overrides)
		{
            Shader.DisableKeyword(KEYWORDS[(int)_overrides]);
            Shader.EnableKeyword(KEYWORDS[(int)overrides]);

            _overrides = overrides;
        }
	}

}
