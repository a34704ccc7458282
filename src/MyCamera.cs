/*
 * Holds the scene's camera singleton and its image effects, so settings code can switch SSAO,
 * bloom, scanner, outline and antialiasing on or off. Init must run before instance or any toggle
 * is used. It stores the singleton and caches each effect component from the same GameObject, and
 * the toggles only flip the enabled flag on those cached references.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MyCamera : CachedMonoBehaviour
{
    private static MyCamera m_instance;
    [SerializeField]
    private Material m_outlineCombinerMaterial;
    [SerializeField]
    private MyScannerEffect m_scannerEffect;

    private ScreenSpaceAmbientOcclusion m_ssao;
    private Bloom m_bloom;
    private MyScannerEffect m_scanner;
    private SingleMaterialImageEffect m_outlineCombiner;
    private Antialiasing m_antialiasing;
    private Camera m_cam;
    
    private int needRender;

    public void Init()
    {
        m_instance = this;
        m_cam = GetComponent<Camera>();
        // Requests the camera's depth-and-normals texture so the image effects on this camera can
        // sample it.
        m_cam.depthTextureMode = DepthTextureMode.DepthNormals;
        m_ssao = GetComponent<ScreenSpaceAmbientOcclusion>();
        m_bloom = GetComponent<Bloom>();
        m_scanner = GetComponent<MyScannerEffect>();
        m_outlineCombiner = GetComponent<SingleMaterialImageEffect>();
        m_antialiasing = GetComponent<Antialiasing>();

        // The serialized scanner effect starts disabled until a caller shows it again.
        m_scannerEffect.Hide();
    }

    public static MyCamera instance
    {
        get { return m_instance; }
    }

    public Camera camera
    {
        get { return m_cam; }
    }

    public MyScannerEffect scannerEffect
    {
        get
        {
            return m_scannerEffect;
        }
    }

    public void TogleSSAO(bool val)
    {
        m_ssao.enabled = val;
    }

    public void TogleBloom(bool val)
    {
        m_bloom.enabled = val;
    }

    public void TogleScaner(bool val)
    {
        m_scanner.enabled = val;
    }

    public void TogleOutline(bool val)
    {
        m_outlineCombiner.enabled = val;
    }
    
    public void TogleAntialiasing(bool val)
    {
        m_antialiasing.enabled = val;
    }

    public void TogleFog(bool val)
    {
    }

    
}
