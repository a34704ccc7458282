// Stand-in for cakeslice (Outline Effect): Outline and the game-side MaterialSwitcher. No outline is drawn.
// Not the asset's code; written from the game's calls.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public int color;
    }

    // Remembers the renderers below it, then puts one material on every slot of them.
    public class MaterialSwitcher : MonoBehaviour
    {
        Renderer[] m_renderers = new Renderer[0];

        public void SaveMaterials()
        {
            m_renderers = GetComponentsInChildren<Renderer>();
        }

        public void ChangeMaterialMaterial(Material material)
        {
            foreach (Renderer renderer in m_renderers)
            {
                Material[] materials = new Material[renderer.sharedMaterials.Length];
                for (int i = 0; i < materials.Length; i++)
                    materials[i] = material;
                renderer.sharedMaterials = materials;
            }
        }
    }
}
