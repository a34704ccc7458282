using UnityEngine;

/// <summary>
/// Post effect that draws the camera image through one material (the outline combiner).
/// </summary>
[ExecuteInEditMode]
public class SingleMaterialImageEffect : MonoBehaviour
{
    public Material m_material;

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        Graphics.Blit(src, dst, m_material);
    }
}
