/*
 * While needSave is set, saves rt as PNG through the helper on every frame, because nothing here
 * clears the flag.
 */
using UnityEngine;

public class RenderTextureToPNG : MonoBehaviour
{
    public RenderTexture rt;
    public bool needSave;

    private void Update()
    {
        if (needSave)
        {
            HandyFunctions.SaveRenderTextureAsPNG(rt, "render_texture_data");
        }
    }
}
