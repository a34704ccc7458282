/*
 * Makes an animal stand still and play its eating animation for a random time, facing its eat
 * place when inside a farm. When the time runs out it frees the place and lets the animal move
 * again.
 */
using UnityEngine;

public class AnimalEat : BaseTask
{
    public float m_time;

    public static AnimalEat Instance()
    {
        return new AnimalEat();
    }

    public override void Enter( BaseAgent baseAgent )
    {
        Animal animal = (Animal)baseAgent;
        baseAgent.navAI.canMove = false;

        // The integer overload of Random.Range excludes the maximum, so this gives 7, 8 or 9
        // seconds.
        m_time = Random.Range(7, 10);
        animal.PlayEatAnim();
    }

    override public TaskStatus Update(BaseAgent baseAgent)
    {
        m_time -= Time.deltaTime;

        Animal animal = (Animal)baseAgent;
        if((animal.HaveCondition(Conditions.ANIMAL_INSIDE_FARM)) && animal.eatPlace != null)
        {
            animal.RotateTowards(animal.eatPlace.GetPosition(), 1.0f);
        }

        if (m_time < 0)
        {
            ((Animal)baseAgent).ResetEatTime();
            ((Animal)baseAgent).FreeEatPlace();
            // Movement is restored only on completion, so an animal leaving this task another way
            // stays with canMove false.
            baseAgent.navAI.canMove = true;

            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

}
