/*
 * Adds farm membership and an eating timer to a wild animal, expressed as conditions that the
 * inherited AI behavior reads on each think. SetFarm records whether the animal has a farm. Think
 * raises ANIMAL_INSIDE_FARM when the animal first comes within 3 units of the farm, and asks the
 * farm to check all its animals. When the random eat timer runs out, eating is allowed at once
 * outside the farm, and inside it only while the farm reports a free eat place. Held places are
 * given back through FreeEatPlace.
 */
using UnityEngine;

public class Animal : WildAnimal {
    public override void OnEnable() {
        base.OnEnable();

        ResetEatTime();
    }

    FarmEatPlace m_eatPlace;
    float m_eatTime;
    Farm m_farm;

    public Farm farm {
        get {
            return m_farm;
        }
    }

    public FarmEatPlace eatPlace {
        get {
            return m_eatPlace;
        }
    }

    public void SetFarm(Farm farm) {
        m_farm = farm;
        if (m_farm != null) {
            AddCondition(Conditions.ANIMAL_HAVE_FARM);
        } else {
            RemoveCondition(Conditions.ANIMAL_HAVE_FARM);
            // Losing the farm also clears the inside flag, so Think can detect arrival again after
            // a new farm is set.
            RemoveCondition(Conditions.ANIMAL_INSIDE_FARM);
        }
    }

    protected override void Think() {
        if (m_farm != null) {
            if (!HaveCondition(Conditions.ANIMAL_INSIDE_FARM) && Vector3.Distance(position, m_farm.position) < 3f) {
                AddCondition(Conditions.ANIMAL_INSIDE_FARM);
                m_farm.CheckIfAllAnimalsInsideFarm();
            }
        }

        m_eatTime -= Time.deltaTime;
        if (m_eatTime < 0) {
            if (!HaveCondition(Conditions.ANIMAL_INSIDE_FARM)) {
                AddCondition(Conditions.ANIMAL_CAN_EAT);
            } else {
                if (m_farm.GetFreeEatPlace() != null) {
                    AddCondition(Conditions.ANIMAL_CAN_EAT);
                }
            }
        } else {
            RemoveCondition(Conditions.ANIMAL_CAN_EAT);
        }
        base.Think();
    }

    public void SetEatPlace(FarmEatPlace place) {
        // Any place already held is handed back first, so the animal never keeps two places marked
        // as taken.
        FreeEatPlace();

        m_eatPlace = m_farm.GetFreeEatPlace();
        if (m_eatPlace != null) {
            m_eatPlace.isFree = false;
        }

    }

    public void FreeEatPlace() {
        if (m_eatPlace != null) {
            m_eatPlace.isFree = true;
            m_eatPlace = null;
        }

    }

    public void ResetEatTime() {
        // The integer overload of Random.Range is used, so the timer is a whole number of seconds
        // from 12 to 16.
        m_eatTime = Random.Range(12, 17);
        RemoveCondition(Conditions.ANIMAL_CAN_EAT);
    }
}
