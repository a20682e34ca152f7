/*
 * Two PlayMaker actions that step an FSM int through a list of car events, wrapping at both ends,
 * and fire the event for the new index. For example, with three events, next from 2 goes to 0.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("CarCycleMenu")]
public class ShowNextCar : FsmStateAction
{
    public FsmInt currentCar;
    public FsmEvent[] cars;

    public override void OnEnter()
    {
        if (currentCar.Value < cars.Length - 1)
        {
            currentCar.Value++;
        }
        else
        {
            currentCar.Value = 0;
        }
        Fsm.Event(cars[currentCar.Value]);
    }

}

[ActionCategory("CarCycleMenu")]
public class ShowPreviousCar : FsmStateAction
{
    public FsmInt currentCar;
    public FsmEvent[] cars;

    public override void OnEnter()
    {
        if (currentCar.Value > 0)
        {
            currentCar.Value--;
        }
        else
        {
            // Going back from 0 wraps to the last car, so with three events it goes to 2.
            currentCar.Value = cars.Length - 1;
        }
        Fsm.Event(cars[currentCar.Value]);
    }
}
