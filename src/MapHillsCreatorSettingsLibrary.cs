/*
 * Picks a random preset for the requested map type from that type's inspector list and passes it
 * to the hills creator. The fractal type goes through LoadFractalSettings, which ignores the
 * preset's thresholds and draws its own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MapHillsCreatorSettingsLibrary : MonoBehaviour
{
    [SerializeField] MapHillsCreator m_mapHillsCreator;

    [Space(10), SerializeField] List<MapHillsCreatorSettings> m_castleOnASmallHill;
    [SerializeField] List<MapHillsCreatorSettings> m_castleOnABigHill;

    [SerializeField] List<MapHillsCreatorSettings> m_smallHills;
    [SerializeField] List<MapHillsCreatorSettings> m_bigHills;

    [SerializeField] List<MapHillsCreatorSettings> m_fractal;
    [SerializeField] List<MapHillsCreatorSettings> m_flatland;

    [SerializeField] bool m_useNewGameSettings = true;

    public void LoadSettings(MapType mapType)
    {
        m_useNewGameSettings = true;
        if (!m_useNewGameSettings)
            return;

        List<MapHillsCreatorSettings> mapSettings;
        switch (mapType)
        {
            case MapType.CASTLE_ON_A_SMALL_HILL:
                mapSettings = m_castleOnASmallHill;
                break;
            case MapType.CASTLE_ON_A_BIG_HILL:
                mapSettings = m_castleOnABigHill;
                break;
            case MapType.SMALL_HILLS:
                mapSettings = m_smallHills;
                break;
            case MapType.BIG_HILLS:
                mapSettings = m_bigHills;
                break;
            case MapType.FRACTAL:
                mapSettings = m_fractal;
                break;
            case MapType.FLATLAND:
                mapSettings = m_flatland;
                break;
            case MapType.RANDOM_MAP:
                // Resolves to a random type whose value is below RANDOM_MAP's and loads that
                // instead, so which types it can reach depends on their order in the enum.
                LoadSettings((MapType)UnityEngine.Random.Range(0, (int)MapType.RANDOM_MAP));
                return;
            default:
                // Any other type falls back to the small-hill castle list.
                mapSettings = m_castleOnASmallHill;
                break;
        }

        // A new preset is drawn on every call, each one equally likely.
        var settings = mapSettings[UnityEngine.Random.Range(0, mapSettings.Count)];
        if(mapType == MapType.FRACTAL)
        {
            m_mapHillsCreator.LoadFractalSettings(settings);
        }
        else
        {
            m_mapHillsCreator.LoadSettings(settings);
        }
    }
}
