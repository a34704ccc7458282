// Stand-in for UnityEngine (Unity engine core): LayerMask, over a fixed layer table (Unity's built-in layers
// and the layers the game names). Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_layers = BuildLayers();

        private static string[] BuildLayers()
        {
            string[] layers = new string[32];
            layers[0] = "Default";
            layers[1] = "TransparentFX";
            layers[2] = "Ignore Raycast";
            layers[4] = "Water";
            layers[5] = "UI";
            string[] game =
            {
                "floor", "graph_obstacle", "graph_walkable", "walls", "enemy", "player", "Debris", "squad_cell",
                "SelectableObject", "OutlineSelection", "buildings_collision", "only_building_collision",
                "icon_renderer", "door_trigger", "grass_mask", "terrain_editors", "agent_walkable",
            };
            for (int i = 0; i < game.Length; i++)
            {
                layers[8 + i] = game[i];
            }
            return layers;
        }

        private int m_bits;

        public int value { readonly get { return m_bits; } set { m_bits = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_bits; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_bits = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(s_layers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
