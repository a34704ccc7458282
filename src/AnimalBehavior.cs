/*
 * Gives an animal agent its own schedules on top of the inherited ones and chooses among them
 * whenever a new schedule is needed. Init replaces the inherited stand schedule with an animal
 * version. It adds wandering, sleeping, wandering inside a farm, and two eating schedules. It
 * swaps the Dead task in the DEAD schedule for AnimalDead and lets GO_HOME interrupt everything
 * except sleep. SelectNewSchedule checks agent conditions in priority order and calls SetSchedule,
 * falling back to the base selection only if nothing was set.
 */
using UnityEngine;

public class AnimalBehavior : MoveStandBehavior {

    public override void Init(BaseAgent m_agent) {
        base.Init(m_agent);
        // SetSchedule and GetSchedule take the first schedule with a matching id, so the inherited
        // STAND schedule must go or it would still be found before _AnimalStand, which reuses the
        // STAND id.
        RemoveSchedule(ScheduleId.STAND);
        m_schedules.Add(_AnimalStand());


        m_schedules.Add(_AnimalMoveToRandomPoint());
        m_schedules.Add(_AnimalSleep());
        m_schedules.Add(_AnimalMoveToRandomPointInsideFarm());
        m_schedules.Add(_AnimalEatInFarm());
        m_schedules.Add(_AnimalEatInWild());

        // RemoveTaskType drops every task whose runtime type equals Dead's, then AnimalDead is
        // appended at the end of the DEAD schedule's task list.
        var deadSchedule = GetSchedule(ScheduleId.DEAD);
        deadSchedule.RemoveTaskType(Dead.Instance());
        deadSchedule.AddTask(AnimalDead.Instance());

        // This loop covers the inherited schedules as well as the ones added above. Sleep is
        // skipped because GO_HOME is exactly what sends the agent to sleep, so it must not
        // interrupt sleeping.
        foreach (var el in m_schedules) {
            if (el.id != ScheduleId.ANIMAL_SLEEP) {
                el.AddInterrupt(Conditions.GO_HOME);
            }
        }
    }

    /// <summary>
    /// After sleep the animal wanders about half the time (Random.value below 0.5). That sets
    /// m_newScheduleSet, so the condition chain is skipped. Otherwise the priority is GO_HOME, then
    /// ANIMAL_CAN_EAT (in farm or wild), then ANIMAL_HAVE_FARM, then plain wandering. With no
    /// current schedule the base class decides alone.
    /// </summary>
    public override void SelectNewSchedule() {
        if (m_currentSchedule != null) {
            if (m_currentSchedule.id == ScheduleId.ANIMAL_SLEEP) {
                if (Random.value < 0.5f) {
                    SetSchedule(ScheduleId.ANIMAL_MOVE_TO_RANDOM_POINT);
                }
            }

            if (!m_newScheduleSet) {
                if (m_agent.HaveCondition(Conditions.GO_HOME)) {
                    SetSchedule(ScheduleId.ANIMAL_SLEEP);
                } else if (m_agent.HaveCondition(Conditions.ANIMAL_CAN_EAT)) {
                    if (m_agent.HaveCondition(Conditions.ANIMAL_INSIDE_FARM)) {
                        SetSchedule(ScheduleId.ANIMAL_EAT_IN_FARM);
                    } else {
                        SetSchedule(ScheduleId.ANIMAL_EAT_IN_WILD);
                    }
                } else if (m_agent.HaveCondition(Conditions.ANIMAL_HAVE_FARM)) {
                    SetSchedule(ScheduleId.ANIMAL_MOVE_TO_RANDOM_POINT_INSIDE_FARM);
                } else if (m_currentSchedule.id != ScheduleId.MOVE) {
                    SetSchedule(ScheduleId.ANIMAL_MOVE_TO_RANDOM_POINT);
                }
            }

        }


        if (!m_newScheduleSet) {
            base.SelectNewSchedule();
        }
    }

    /// <summary>
    /// Picks a random position in the cell and moves there. The schedule is cut short as soon as
    /// the animal gains a farm or can eat, so SelectNewSchedule can switch to the matching
    /// schedule.
    /// </summary>
    protected BaseSchedule _AnimalMoveToRandomPoint() {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ANIMAL_MOVE_TO_RANDOM_POINT);
        schedule.AddTasks(AnimalPickRandomPositionInCell.Instance(), Move.Instance());
        schedule.AddInterrupts(Conditions.ANIMAL_HAVE_FARM, Conditions.ANIMAL_CAN_EAT);
        return schedule;
    }

    protected BaseSchedule _AnimalMoveToRandomPointInsideFarm() {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ANIMAL_MOVE_TO_RANDOM_POINT_INSIDE_FARM);
        schedule.AddTasks(AnimalPickRandomPositionInsideFarm.Instance(), Move.Instance());
        schedule.AddInterrupts(Conditions.ANIMAL_CAN_EAT);
        return schedule;
    }

    /// <summary>
    /// Reuses the STAND id so anything that asks for STAND gets the animal stand task. Getting a
    /// farm interrupts standing.
    /// </summary>
    protected BaseSchedule _AnimalStand() {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.STAND);
        schedule.AddTasks(AnimalStand.Instance());
        schedule.AddInterrupts(Conditions.ANIMAL_HAVE_FARM);
        return schedule;
    }

    /// <summary>
    /// Only DEAD, added by BaseSchedule.Init, can interrupt sleep, since Init excludes this
    /// schedule from GO_HOME.
    /// </summary>
    protected BaseSchedule _AnimalSleep() {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ANIMAL_SLEEP);
        schedule.AddTasks(AnimalSleep.Instance());
        return schedule;
    }

    /// <summary>
    /// Built from the nested AnimalEatInFarm type rather than BaseSchedule, so interrupting it also
    /// calls FreeEatPlace on the agent.
    /// </summary>
    protected BaseSchedule _AnimalEatInFarm() {
        var schedule = new AnimalEatInFarm();
        schedule.Init(ScheduleId.ANIMAL_EAT_IN_FARM);
        schedule.AddTasks(AnimalPickEatPlace.Instance(), Move.Instance(), AnimalEat.Instance());
        return schedule;
    }

    /// <summary>
    /// Eating in the wild has no pick or move step: the animal eats where it stands.
    /// </summary>
    protected BaseSchedule _AnimalEatInWild() {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ANIMAL_EAT_IN_WILD);
        schedule.AddTasks(AnimalEat.Instance());
        return schedule;
    }

    /// <summary>
    /// The agent passed to SetInterrupted must be an Animal, or the cast throws.
    /// </summary>
    class AnimalEatInFarm : BaseSchedule {
        public override void SetInterrupted(BaseAgent baseAgent) {
            base.SetInterrupted(baseAgent);
            ((Animal)baseAgent).FreeEatPlace();
        }
    }
}
