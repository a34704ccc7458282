/*
 * A building tied to a fixed resource place. When placed, it takes the free ResourcePlace nearest
 * its position, copies that place's rotation and registers itself on the place. On destruction it
 * clears that registration. The build check passes only while a free place whose building type
 * matches this building lies near the current position.
 */
using UnityEngine;

public class FixedPlaceBuilding : BaseBuilding
{
    protected ResourcePlace m_place;

    public ResourceType resourceType
    {
        // Valid only after Place has stored a resource place.
        get { return m_place.type; }
    }

    public override void Place(MapCell cell)
    {
        base.Place(cell);

        // Assumes a matching free place exists: Place reads its transform without a null check, so
        // callers should only place after IsInPlace has returned true.
        m_place = ResourceManager.instance.GetFreeResourcePlaceNearPosition(position);
        transform.localEulerAngles = m_place.transform.localEulerAngles;
        m_place.SetBuilding(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // A building destroyed before it was placed never took a place, so there is nothing to
        // release.
        if (m_place != null)
            m_place.SetBuilding(null);
    }

    // проверяет бежит ли рабочий к месту, или просто проверка места, не зависящая от рабочих этого здания
    public override bool SpecialBuildCheck()
    {
        return IsInPlace();
    }

    public bool IsInPlace()
    {
        var place = ResourceManager.instance.GetFreeResourcePlaceNearPosition(position);
        // The nearest free place must exist and must be meant for this building's type; a free
        // place of another type still fails the check.
        if (place != null && place.buildingType == type)
        {
            return true;
        }

        return false;
    }

}
