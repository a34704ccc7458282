/*
 * While enabled, makes the attached camera render with m_shader in place of object shaders,
 * matched by replacementTag, and restores the normal shaders when disabled.
 */
using UnityEngine;

public class ReplacementShaderCam : MonoBehaviour
{
    public Shader m_shader;

    public string replacementTag = "";

    void OnEnable()
    {
        GetComponent<Camera>().SetReplacementShader(m_shader, replacementTag); 
    }

    void OnDisable()
    {
        GetComponent<Camera>().ResetReplacementShader();
    }

    void Update()
    {
    
    }
}
