/*
 * Asset describing how one prefab is shown as an icon: camera and light placement, object
 * rotation, and the render texture. Enabled instances register in a static list so
 * ResetAllRenderedOnce can clear every rendered flag. CreateIconObject instantiates and prepares
 * the prefab once, and ShowObject creates it on demand. ResetObjParams, rotateScript and
 * objTransform dereference m_obj, so one of the first two must run before them. OnSceneDestroy
 * forgets the instance so the next ShowObject builds a new one.
 */
using System.Collections.Generic;
using UnityEngine;
using GPUInstancer.CrowdAnimations;
using System;
using cakeslice;

[CreateAssetMenu(fileName = "New Icon Renderer Object", menuName = "IconRendererObject")]
public class IconRendererObject : ScriptableObject {
    public Vector3 cameraPosition = new Vector3(3.41f, 6, -2.78f);
    public Vector3 cameraRotation = new Vector3(47.49f, -50.81f, 0);
    public Vector3 cameraLookOffset = new Vector3(0, 1, 0);

    public Vector3 lightRotation = new Vector3(60, 225, 0);

    public GameObject objPrefab;
    public Vector3 objectInitialRotation;
    public Vector3 objectRotationSpeed;
    
    [Space(10)]
    public bool m_applyRotationOnShow;

    [Space(10)]
    public RenderTexture renderTexture;

    const int RENDER_TEXTURE_WIDTH = 450;
    const int RENDER_TEXTURE_HEIGHT = 494;

    [NonSerialized] public bool renderedAtleastOnce2 = false;

    /// <summary>
    /// Every instance that has been enabled, without duplicates. Nothing here removes entries.
    /// </summary>
    [NonSerialized] static List<IconRendererObject> s_allIconRenderObjects = new List<IconRendererObject>();

    [NonSerialized] bool m_objCreated = false;
    [NonSerialized] GameObject m_obj;
    [NonSerialized] bool m_parrentInited = false;

    public static void ResetAllRenderedOnce() {
        foreach (var el in s_allIconRenderObjects) {
            el.renderedAtleastOnce2 = false;
        }
    }

    /// <summary>
    /// The Contains check keeps an asset that is enabled again from being listed twice.
    /// </summary>
    void OnEnable() {
        if (!s_allIconRenderObjects.Contains(this)) {
            s_allIconRenderObjects.Add(this);
        }
    }

    /// <summary>
    /// Re-creates when m_obj is null, which includes an instance Unity has already destroyed.
    /// </summary>
    public void CreateIconObject() {
        if (!m_objCreated || m_obj == null) {
            m_objCreated = true;
            m_obj = Instantiate(objPrefab);
            var buildingView = m_obj.GetComponent<BuildingLevelView>();
            if (buildingView) {
                buildingView.CreateCombinedMesh();
            }
            
            // The instance and all its children go on the icon_renderer layer.
            m_obj.SetLayerRecursively("icon_renderer");
            
            //fix shader for rendering units
            foreach (var el in m_obj.transform.GetComponentsInChildren<Outline>()) {
                GameObject.Destroy(el);
            }

            var prefab = m_obj.GetComponent<GPUICrowdPrefab>();
            if (prefab) {
                GameObject.Destroy(prefab);
            }

            foreach (var el in m_obj.transform.GetComponentsInChildren<SkinnedMeshRenderer>()) {
                el.enabled = true;
            }

            var animator = m_obj.GetComponent<Animator>();
            if (animator) {
                // Advances the animator by 0.1 seconds so the model is posed before the first
                // render.
                animator.Update(0.1f);
            }

            //This effectively sets rendertexture to 450:494 - keep this in mind when changing this
            renderTexture = new RenderTexture(RENDER_TEXTURE_WIDTH, RENDER_TEXTURE_HEIGHT, 16);
        }
    }

    /// <summary>
    /// Only drops references, without destroying anything. Clearing m_parrentInited makes
    /// ResetObjParams parent the next instance again.
    /// </summary>
    public void OnSceneDestroy() {
        m_objCreated = false;
        m_obj = null;
        m_parrentInited = false;
    }

    /// <summary>
    /// The first call parents the object, applies the initial rotation, zeroes its local position
    /// and adds a RotateScript when the rotation speed is non-zero. Later calls only reapply the
    /// initial rotation, and only if m_applyRotationOnShow is set.
    /// </summary>
    public void ResetObjParams(Transform parent) {
        if (!m_parrentInited) {
            m_parrentInited = true;
            m_obj.transform.parent = parent;
            m_obj.transform.localEulerAngles = objectInitialRotation;
            m_obj.transform.localPosition = Vector3.zero;
            if (objectRotationSpeed.magnitude > 0) {
                m_obj.AddComponent<RotateScript>().m_speed = objectRotationSpeed;
            }
        }

        if (m_applyRotationOnShow) {
            m_obj.transform.localEulerAngles = objectInitialRotation;
        }
    } 

    /// <summary>
    /// Creates the object first if there is none or it was destroyed, so SetActive always has a
    /// target.
    /// </summary>
    public void ShowObject(bool flag) {
        if (m_obj == null) {
            CreateIconObject();
        }
        m_obj.SetActive(flag);
    }

    /// <summary>
    /// Null when objectRotationSpeed was zero, because no RotateScript was added then.
    /// </summary>
    public RotateScript rotateScript { get { return m_obj.GetComponent<RotateScript>(); } }
    public Transform objTransform { get { return m_obj.transform; } }

    public void AddRotation() {
        
    }
}
