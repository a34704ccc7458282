/*
 * Holds a herd of wild animals on one map cell and keeps it at m_count, spawning one at a time on
 * a timer. When the cell's forest has been cut, it moves to the nearest suitable cell; if none is
 * found, it stops spawning for good. Other code queries the herd for animals near a point, and
 * each animal is told its spawner so it can be removed from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using static WorkerTask;

public class WildAnimalSpawner : BaseResource 
{
    [SerializeField] private int m_count = 10;
    [Space(10)]
    [SerializeField] private GameObject m_animalPref = null;

    List<WildAnimal> m_animals = new List<WildAnimal>();

    private float m_currentTime = 0;
    private float m_timeToCreateNewAnimal = 30;

    private bool m_canCreateNewAnimals = true;

    public override void Init(MapCell cell)
    {
        base.Init(cell);

        // Links the cell back to this spawner; the move in Update clears and resets this link.
        m_cell.animalSpawner = this;

        CreateAnimals();
    }

    protected void Update()
    {
        UpdateAnimalCount();

        // если лес вырубили, переселяемся в новый лес:
        if ((m_type & (ResourceType.FOREST | ResourceType.WILD_ANIMAL)) > 0 && m_cell.forest.type == ResourceType.WOOD && m_canCreateNewAnimals)
        {
            MapCell newCell = Map.instance.GetCellsWithResourcesAsClosestByNeighbour(m_cell, ResourceType.FOREST, ResourceType.WILD_ANIMAL);
            if (newCell)
            {
                // удаляем из текущей клетки:
                m_cell.animalSpawner = null;
                m_cell.RemoveResource(this);

                // устанавливаем новую клетку:
                base.Init(newCell);
                newCell.animalSpawner = this;

                // The resource on the new cell starts unused.
                used = false;
            }
            else
            {
                // Nothing in this class sets this back to true, so spawning and moving both stop
                // from here on.
                m_canCreateNewAnimals = false;
            }
        }
    }

    void UpdateAnimalCount()
    {
        //если можем создать новых животных, добавляем для спавна:
        if (m_canCreateNewAnimals && m_animals.Count < m_count)
        {
            m_currentTime += Time.deltaTime;
            float time = m_timeToCreateNewAnimal;
            // Integer division: with m_count 10, fewer than 5 animals halves the 30 s interval to
            // 15 s; with m_count 9, fewer than 4.
            if (m_animals.Count < (m_count / 2))
                time /= 2;

            if (m_currentTime >= time)
            {
                m_currentTime = 0;
                CreateAnimal();
            }
        }
    }

    #region Create methods

    /// <summary>
    /// Tries up to 20 points inside the cell and rejects any whose ground lies more than 0.5 below
    /// the cell height. After 20 tries, the last point is returned anyway.
    /// </summary>
    public Vector3 GetRandomPoint()
    {
        Vector3 point = Vector3.zero;
        int breaker = 20;
        do
        {
            point = m_cell.transform.position + m_cell.GetRandomPoint(false, MapCell.CellAreaType.INSIDE_ROUNDED);
            if (Game.IN_SAVE_LOAD_GAME)
            {
                // Using the cell height here means the first try always passes.
                point.y = m_cell.height;
            }
            else
            {
                point.y = Map.instance.terrain.SampleHeight(point);
            }
            breaker--;
        }
        while (point.y < m_cell.height - 0.5f && breaker > 0);
        return point;
    }
    void CreateAnimals()
    {
        for (int i = 0; i < m_count; i++)
        {
            CreateAnimal();
        }
    }

    void CreateAnimal()
    {
        GameObject animal = Instantiate(m_animalPref);
        // The prefab must carry a WildAnimal component.
        WildAnimal anim = animal.GetComponent<WildAnimal>();
        anim.SetSpawner(this);
        animal.transform.SetParent(transform);

        animal.transform.position = GetRandomPoint();
        
        // Integer Random.Range gives whole degrees from 0 to 359.
        animal.transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
        m_animals.Add(anim);
    }
    #endregion

    /// <summary>
    /// Returns the first animal in list order whose Distance2BetweenVector3 value is below radius,
    /// or null.
    /// </summary>
    public WildAnimal GetAnimalInAttackRadius(Vector3 point, float radius)
    {
        foreach (WildAnimal anim in m_animals)
        {
            if (HandyFunctions.Distance2BetweenVector3(anim.position, point) < radius)
                return anim;
        }

        return null;
    }

    public bool HaveAnimalsInRadius(Vector3 point, float radius)
    {
        foreach(WildAnimal anim in m_animals)
        {
            if(HandyFunctions.Distance2BetweenVector3(anim.position, point) < radius)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Freeing a slot lets the spawn timer run again.
    /// </summary>
    public void RemoveAnimal(WildAnimal animal)
    {
        m_animals.Remove(animal);
    }

    public bool canCreateNewAnimals { get { return m_canCreateNewAnimals; } }

    public List<WildAnimal> animals { get { return m_animals; } }
}
