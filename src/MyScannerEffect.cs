using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the effect is visible in the Scene and Game views without playing.
/// </summary>
[ExecuteInEditMode]
public class MyScannerEffect : MonoBehaviour
{
    public float maxRadius = 2f;
    public float minRadius = 2f;

    public Material material;
    public Transform scanerCenter;

    private Camera _camera;

    // Start is called before the first frame update
    void Start()
    {
        _camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Applied after opaque geometry and before transparent, so only opaque depth feeds the scan.
    /// </summary>
    [ImageEffectOpaque]
    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // These property names must match the shader's.
        material.SetVector("_WorldSpaceScannerPos", scanerCenter.position);
        material.SetFloat("_ScanDistance", maxRadius);
        material.SetFloat("_radiusMin", minRadius);


        float camFar = _camera.farClipPlane;
        float camFov = _camera.fieldOfView;
        float camAspect = _camera.aspect;

        float fovWHalf = camFov * 0.5f;

        // Half extents of the view plane at distance 1; fov 60 and aspect 16/9 give tan 30 = 0.577
        // up and 1.026 right.
        Vector3 toRight = _camera.transform.right * Mathf.Tan(fovWHalf * Mathf.Deg2Rad) * camAspect;
        Vector3 toTop = _camera.transform.up * Mathf.Tan(fovWHalf * Mathf.Deg2Rad);

        Vector3 topLeft = (_camera.transform.forward - toRight + toTop);
        // Length of a corner ray out to the far plane; all four corners are symmetric, so this one
        // scale fits each.
        float camScale = topLeft.magnitude * camFar;

        topLeft.Normalize();
        topLeft *= camScale;

        Vector3 topRight = (_camera.transform.forward + toRight + toTop);
        topRight.Normalize();
        topRight *= camScale;

        Vector3 bottomRight = (_camera.transform.forward + toRight - toTop);
        bottomRight.Normalize();
        bottomRight *= camScale;

        Vector3 bottomLeft = (_camera.transform.forward - toRight - toTop);
        bottomLeft.Normalize();
        bottomLeft *= camScale;


        // A hand-drawn quad replaces a plain blit so each corner can carry its frustum ray in
        // TEXCOORD1 for the shader to interpolate per pixel.
        RenderTexture.active = dst;

        material.SetTexture("_MainTex", src);

        GL.PushMatrix();
        GL.LoadOrtho(); // Note: z value of vertices don't make a difference because we are using ortho projection

        material.SetPass(0);

        GL.Begin(GL.QUADS);

        // Here, GL.MultitexCoord2(0, x, y) assigns the value (x, y) to the TEXCOORD0 slot in the shader.
        // GL.Vertex3(x,y,z) queues up a vertex at position (x, y, z) to be drawn.  Note that we are storing
        // our own custom frustum information in the z coordinate.
        GL.MultiTexCoord2(0, 0.0f, 0.0f);
        GL.MultiTexCoord(1, bottomLeft);
        GL.Vertex3(0.0f, 0.0f, 0.0f); // BL

        GL.MultiTexCoord2(0, 1.0f, 0.0f);
        GL.MultiTexCoord(1, bottomRight);
        GL.Vertex3(1.0f, 0.0f, 0.0f); // BR

        GL.MultiTexCoord2(0, 1.0f, 1.0f);
        GL.MultiTexCoord(1, topRight);
        GL.Vertex3(1.0f, 1.0f, 0.0f); // TR

        GL.MultiTexCoord2(0, 0.0f, 1.0f);
        GL.MultiTexCoord(1, topLeft);
        GL.Vertex3(0.0f, 1.0f, 0.0f); // TL

        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// Enables the effect; minRadius defaults to 0.
    /// </summary>
    public void Show(Vector3 position, float _maxRadius, float _minRadius = 0)
    {
        enabled = true;
        scanerCenter.position = position;
        maxRadius = _maxRadius;
        minRadius = _minRadius;
    }

    public void SetColor(Color color)
    {
        material.SetColor("_ScanColor", color);
    }

    public void Hide()
    {
        enabled = false;
    }

    public void SetPos(Vector3 position)
    {
        scanerCenter.position = position;
    }
}
