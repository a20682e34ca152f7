/*
 * Hands the current comic position's next bubble and its wait time to the PlayMaker FSM and fires
 * bubbleFound, or fires bubbleNotFound when none remain.
 */
using System;
 using UnityEngine;
 using HutongGames.PlayMaker;
 
[ActionCategory("Scripts")]
public class CheckForBubble : FsmStateAction 
{
	public FsmEvent bubbleFound;
	public FsmEvent bubbleNotFound;
	
	public override void OnEnter () 
	{
		
		StoryManager storyMng = (StoryManager) UnityEngine.Object.FindObjectOfType(typeof(StoryManager));
		
		// comicIndex must already point at a valid position, as GotoNextCar in StoryManager leaves
		// it.
		StoryInfo storyInfo = storyMng.comicPositions[storyMng.comicIndex].GetComponent<StoryInfo>();
		
		if (storyInfo.bubbleIndex < storyInfo.bubbles.Length)
		{
			
			FsmGameObject currBubble = Fsm.GetFsmGameObject("currentBubble");
			FsmFloat bubbleWaitTime = Fsm.GetFsmFloat("bubbleWaitTime");
			
			currBubble.Value = storyInfo.bubbles[storyInfo.bubbleIndex];
			bubbleWaitTime.Value = storyInfo.waitBetweenBubbles;
			
			storyInfo.bubbleIndex++;
			
			
			Fsm.Event(bubbleFound);
		}
		else
		{
			Fsm.Event(bubbleNotFound);
		}
	}
}
