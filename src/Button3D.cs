/*
 * Shows a UI icon whose material displays the render texture that a shared IconRenderer produces
 * for the assigned IconRendererObject. On first enable it finds the renderer and the child "icon"
 * Image and gives that Image its own material copy. While hovered, the object is loaded into the
 * renderer and the Image is redrawn each frame; leaving stops the render. When not interactable,
 * the icon is desaturated and hover only raises the mouse events.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button3D : MonoBehaviour {

	[SerializeField]private IconRendererObject m_iconRenderObject;
	[SerializeField]private Image m_selection;
	public bool renderOnMouseOver=true;
	[SerializeField]private bool m_renderOnEnable;

	private bool m_interactable=true;
	private bool mouseOver;
	private IconRenderer m_iconRenderer;
	private Texture2D m_staticIcon;
	private Material m_iconMaterial;
    private Image m_icon;

    public delegate void OnMouseOverHandler();
    public event OnMouseOverHandler onMouseOverEvent;
    public delegate void OnMouseOutHandler();
    public event OnMouseOutHandler onMouseOutEvent;


	private bool m_inited = false;
	private bool m_initialRender;

	public void OnEnable()
	{
		if(!m_inited)
		{
			m_inited = true;
			m_iconRenderer = GameObject.Find("IconRenderer").GetComponent<IconRenderer>();
			m_icon = transform.Find("icon").GetComponent<Image>();
			m_iconMaterial = transform.Find("icon").GetComponent<Image>().material;
			// A separate material instance, so texture and saturation changes on this button do
			// not reach other Images sharing the original material.
			m_iconMaterial = new Material(m_iconMaterial);
			m_icon.material = m_iconMaterial;
			UpdateMaterialTexture();
		}

		if(m_iconRenderObject)
		{
			if(!m_initialRender || m_renderOnEnable) RenderIconNow();
		}
	}

	public void RenderIconNow()
	{
		if(m_iconRenderObject == null) return;
		
		// Renders synchronously only if the object has never been rendered; otherwise its existing
		// render texture is reused.
		if(!m_iconRenderObject.renderedAtleastOnce2)
		{
			m_iconRenderer.LoadIcon(m_iconRenderObject);
			m_iconRenderer.RenderNow();
			m_iconRenderer.StopRender();
		}

		UpdateMaterialTexture();
		m_icon.SetAllDirty();
		m_initialRender = true;
	}

	void Update()
	{
		if(mouseOver)
		{
			// Marks the graphic dirty each frame so the Image redraws with the current contents of
			// the render texture while hovered.
			m_icon.SetAllDirty();
        }
	}

	public void MouseOver()
	{
        if (onMouseOverEvent != null)
            onMouseOverEvent();

        if (!m_interactable)
			return;


		if(m_selection) m_selection.enabled = true;
		if(!renderOnMouseOver) return;

		mouseOver = true;
		m_iconRenderer.LoadIcon(m_iconRenderObject);
		UpdateMaterialTexture();
	}
	public void MouseOut()
	{
        if (onMouseOutEvent != null)
            onMouseOutEvent();

        if (!m_interactable)
			return;

		if(m_selection) m_selection.enabled = false;
		if(!renderOnMouseOver) return;

		mouseOver = false;
		m_iconRenderer.StopRender();
	}

	public bool interactable
	{
		get
		{
			return m_interactable;
		}
		set
		{
			m_interactable = value;
			if(m_icon) m_icon.material.SetFloat("_Saturation",m_interactable?1:0);
			if(!m_interactable && m_selection) m_selection.enabled = false;
		}
	}
	public IconRendererObject iconRenderObject
	{
		get
		{
			return m_iconRenderObject;
		}
		set
		{
			m_iconRenderObject = value;
			UpdateMaterialTexture();
		}
	}

	private void UpdateMaterialTexture()
	{
		if(m_iconRenderObject)
		{
			m_iconMaterial.mainTexture = m_iconRenderObject.renderTexture;
		}
	}
}
