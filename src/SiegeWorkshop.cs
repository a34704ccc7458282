/*
 * Tracks siege weapons built at a fixed set of build places. A request finds the prefab whose
 * NotBuildedSiege type matches, and a new instance of it goes to the first place that is neither
 * in progress nor finished. The queries scan the same places for finished sieges, places waiting
 * for a worker, or a given worker. Saving records each occupied place's list index, siege type and
 * progress. Loading replays those entries into the same indices, so the order of m_places must
 * match between save and load.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SiegeWorkshop : BaseBuilding
{
    [SerializeField] private List<GameObject> m_siegePref = new List<GameObject>();
    [SerializeField] private List<SiegeBuildPlace> m_places = new List<SiegeBuildPlace>();

    public void AddSiegeToBuildPlace(SiegeType siegeType)
    {
        foreach (var place in m_places)
        {
            // Only the first free place receives the siege; if every place is busy or finished,
            // the request does nothing.
            if (!place.inProgress && !place.siegeBuilded)
            {
                place.AddSiege(GetSiegeObject(siegeType));
                break;
            }
        }
    }


    /// <summary>
    /// Matches prefabs by their NotBuildedSiege type and returns that prefab's PriceHolder price,
    /// or null when no prefab has the type.
    /// </summary>
    public PriceData GetPrice(SiegeType siegeType)
    {
        GameObject result = m_siegePref.Find((x) => x.GetComponent<NotBuildedSiege>().type == siegeType);
        if (result != null)
        {
            return result.GetComponent<PriceHolder>().price;
        }
        return null;
    }


    public GameObject GetSiegeObject(SiegeType siegeType)
    {
        m_siegePref[0].GetComponent<NotBuildedSiege>();
        // Returns a new instance of the first matching prefab, or null when none matches.
        GameObject siege = m_siegePref.Find((x) => x.GetComponent<NotBuildedSiege>().type == siegeType);
        if (siege != null)
        {
            return Instantiate(siege);
        }
        return null;
    }


    public SiegeBuildPlace GetPlaceWithFreeSiege()
    {
        return m_places.Find((x) => x.waitWorker);
    }


    public SiegeBuildPlace GetPlaceWithWorker(WorkerAgent worker)
    {
        return m_places.Find((x) => x.HaveWorker(worker));
    }


    public bool HaveBuildedSiege(SiegeType siegeType)
    {
        return m_places.Find((x) => x.siegeType == siegeType && x.siegeBuilded) != null;
    }


    /// <summary>
    /// Only finished sieges count: places holding a finished A, a finished A and an in-progress A
    /// give 2 for type A.
    /// </summary>
    public int CountBuildedSiege(SiegeType siegeType)
    {
        int count = 0;
        foreach (var place in m_places)
        {
            if (place.siegeBuilded && place.siegeType == siegeType)
            {
                count++;
            }
        }

        return count;
    }


    /// <summary>
    /// Clears only the first matching finished place, so taking one of several sieges of a type
    /// leaves the others.
    /// </summary>
    public void TakeSiege(SiegeType siegeType)
    {
        foreach (var place in m_places)
        {
            if (place.siegeType == siegeType && place.siegeBuilded)
            {
                place.Clear();
                break;
            }
        }
    }


    public bool haveSiegeNeedWorker
    {
        get
        {
            return GetPlaceWithFreeSiege() != null;
        }
    }


    public bool canBuildSiege
    {
        get
        {
            return m_places.Find((x) => !x.inProgress && !x.siegeBuilded) != null;
        }
    }


    public override void ApplySaveData(BuildingSave save)
    {
        base.ApplySaveData(save);
        SiegeWorkshopSave siegeSave = save as SiegeWorkshopSave;
        // The loop index is the place's position in m_places, and Load uses it to find the same
        // place again.
        for (int i = 0; i < m_places.Count; i++)
        {
            SiegeBuildPlace place = m_places[i];
            if (place.inProgress || place.siegeBuilded)
            {
                siegeSave.AddSiege(i, place.siegeType, place.progress);
            }
        }

    }


    public override void Load(BuildingSave save)
    {
        base.Load(save);
        SiegeWorkshopSave siegeSave = save as SiegeWorkshopSave;
        for (int i = 0; i < siegeSave.sieges.Count; i++)
        {
            SiegeWorkshopPlaceSave place_save = siegeSave.sieges[i];

            // A fresh instance of the saved type is put into the recorded place, and then the
            // saved progress is applied to that place.
            m_places[place_save.placeIndex].AddSiege(GetSiegeObject(place_save.type));
            m_places[place_save.placeIndex].LoadSiege(place_save.progress);
        }
    }


    public List<SiegeBuildPlace> places
    {
        get
        {
            return m_places;
        }
    }
 }


[Serializable]
public class SiegeWorkshopPlaceSave
{
    public SiegeType type;
    public float progress;
    /// <summary>
    /// -1 marks an entry that has not been filled in; AddSiege always sets a real list index.
    /// </summary>
    public int placeIndex = -1;
}


[Serializable]
public class SiegeWorkshopSave : BuildingSave
{
    public List<SiegeWorkshopPlaceSave> sieges = new List<SiegeWorkshopPlaceSave>();


    public void AddSiege(int index, SiegeType siegeType, float progress)
    {
        SiegeWorkshopPlaceSave placeSave = new SiegeWorkshopPlaceSave();
        placeSave.placeIndex = index;
        placeSave.type = siegeType;
        placeSave.progress = progress;
        sieges.Add(placeSave);
    }
}
