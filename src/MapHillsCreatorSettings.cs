/*
 * Asset holding a noise texture and parameters, each base value paired with a RangedFloat random
 * spread. Edge values lie in 0–1 with spreads of ±0.1. Tiling and offset spreads span ±0.5.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[CreateAssetMenu(fileName = "New MapHillsCreatorSettings", menuName = "MapHillsCreatorSettings")]
public class MapHillsCreatorSettings : ScriptableObject {
    public Texture m_noiseTexture;

    public float tiling;

    [MinMaxRange(-0.5f, 0.5f)]
    public RangedFloat tilingRandom;

    public Vector2 offset;

    [MinMaxRange(-0.5f, 0.5f)]
    public RangedFloat offsetRandom;

    [MinMaxRange(0f, 1f)]
    public float edge1;

    [MinMaxRange(-0.1f, 0.1f)]
    public RangedFloat edge1Random;

    [MinMaxRange(0f, 1f)]
    public float edge2;

    [MinMaxRange(-0.1f, 0.1f)]
    public RangedFloat edge2Random;
}
