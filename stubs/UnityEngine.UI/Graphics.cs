// Stand-in for UnityEngine.UI (Unity UI): Graphic, MaskableGraphic, Image, Text. Data only, nothing is drawn.
// Not Unity's code; written from the game's calls.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_color = Color.white;
        [SerializeField] bool m_raycast = true;

        public virtual Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_raycast; }
            set { m_raycast = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetAllDirty()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_sprite;
        [SerializeField] Material m_material;
        [SerializeField] float m_fill = 1f;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public Material material
        {
            // An unset material reads back as null here, while Unity's Image returns the default
            // UI material in its place.
            get { return m_material; }
            set { m_material = value; }
        }

        public float fillAmount
        {
            get { return m_fill; }
            set { m_fill = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }
}
