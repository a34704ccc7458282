/*
 * Full-screen image effect, also active in edit mode: it hands the scanner center and radius to
 * the material, then draws the source onto the destination as a quad whose corners carry far-plane
 * camera rays in texture coordinate 1. Show and Hide switch it on and off by enabling the
 * component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BorderTreesFog : MonoBehaviour
{
    public Material material;
    public float scannerRadius = 2;
    public Transform scanerCenter;

    private Camera _camera;
    void Start()
    {
        _camera = GetComponent<Camera>();
    }
    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        material.SetVector("_WorldSpaceScannerPos", scanerCenter.position);
        material.SetFloat("_ScanDistance", scannerRadius);

        //Determine the far clip plane distance
        var far = _camera.farClipPlane;
        float fov = _camera.fieldOfView;
        float aspect = _camera.aspect;
        var halfFov = fov * 0.5f;
        // At unit forward distance the view's half-height is tan(halfFov); a 60 degree FOV gives
        // about 0.577, and the half-width is that times aspect.
        var right = _camera.transform.right * Mathf.Tan(halfFov * Mathf.Deg2Rad) * aspect;
        var up = _camera.transform.up * Mathf.Tan(halfFov * Mathf.Deg2Rad);

        //Construct the ray
        var ray0 = (_camera.transform.forward - right + up);
        // Scaling the whole corner direction by far makes its forward part equal far, so the ray
        // ends on the far plane; the symmetric frustum lets every corner share this length.
        var rayMagnitude = ray0.magnitude * far;
        ray0.Normalize();
        ray0 *= rayMagnitude;

        var ray1 = (_camera.transform.forward + right + up);
        ray1.Normalize();
        ray1 *= rayMagnitude;

        var ray2 = (_camera.transform.forward + right - up);
        ray2.Normalize();
        ray2 *= rayMagnitude;

        var ray3 = (_camera.transform.forward - right - up);
        ray3.Normalize();
        ray3 *= rayMagnitude;

        RenderTexture.active = dst;

        material.SetTexture("_MainTex", src);
        GL.PushMatrix();
        GL.LoadOrtho();
        material.SetPass(0);

        GL.Begin(GL.QUADS);

        GL.MultiTexCoord2(0, 0.0f, 0.0f);
        // The bottom-left vertex gets ray3 (forward - right - up), matching the 0..1 quad set up
        // by LoadOrtho.
        GL.MultiTexCoord(1, ray3);
        GL.Vertex3(0.0f, 0.0f, 0.0f);

        GL.MultiTexCoord2(0, 1.0f, 0.0f);
        GL.MultiTexCoord(1, ray2);
        GL.Vertex3(1.0f, 0.0f, 0.0f);

        GL.MultiTexCoord2(0, 1.0f, 1.0f);
        GL.MultiTexCoord(1, ray1);
        GL.Vertex3(1.0f, 1.0f, 0.0f);

        GL.MultiTexCoord2(0, 0.0f, 1.0f);
        GL.MultiTexCoord(1, ray0);
        GL.Vertex3(0.0f, 1.0f, 0.0f);

        GL.End();
        GL.PopMatrix();
    }

    public void Show(Vector3 position, float radius)
    {
        enabled = true;
        scanerCenter.position = position;
        scannerRadius = radius;
    }

    public void Hide()
    {
        enabled = false;
    }

    public void SetPos(Vector3 position, float radius)
    {
        scanerCenter.position = position;
        scannerRadius = radius;
    }
}
