using UnityEngine;
using System;
using System.Collections.Generic;

public class CarsAvoid : MonoBehaviour
{
	private CarControl control;
	
	private CheckPointChecker myChecker;
	
	private float length;
	
	private AI4EdyVehiclePhysics myAi;
	private List<AI4EdyVehiclePhysics> othersAi;
	private List<CheckPointChecker> othersChecker;
	private List<AI4EdyVehiclePhysics> temp;
	
	private RacingSystem system;
	
	// Use this for initialization
	void Start () 
	{
		control = gameObject.GetComponent<CarControl>();
		
		myChecker = gameObject.GetComponent<CheckPointChecker>();
		
		RacingSystem sys = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		RacingLine rcLine = FindObjectOfType(typeof(RacingLine)) as RacingLine;
		// length is 200 divided by the racing line's trackLength; for example, a trackLength of
		// 4000 gives 0.05, and a look-ahead window of 0.25 in TrackPercentage units.
		length = 200f / rcLine.trackLength;
		
		
		myAi = gameObject.GetComponent<AI4EdyVehiclePhysics>();
		
		othersAi = new List<AI4EdyVehiclePhysics>();
		
		othersChecker = new List<CheckPointChecker>();
		
		temp = new List<AI4EdyVehiclePhysics>();
		
		sys = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		// Entries are added in pairs and this car is skipped, so othersAi[i] and othersChecker[i]
		// always refer to the same car.
		for(int i = 0; i < sys.aiCars.Count; i++)
		{
			if(sys.aiCars[i].gameObject == gameObject) continue;
				
			othersAi.Add(sys.aiCars[i].GetComponent<AI4EdyVehiclePhysics>());
			
			othersChecker.Add(sys.aiCars[i].GetComponent<CheckPointChecker>());
		}
		
		othersAi.Add(sys.carObject.GetComponent<AI4EdyVehiclePhysics>());
					
		othersChecker.Add(sys.carObject.GetComponent<CheckPointChecker>());
	}
	
	void FixedUpdate()
	{
		// The racing system is looked up lazily here; the frame that finds it does nothing else.
		if(system == null) 
		{
			system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
			return;
		}
		
		// The branch below reads racingLines[1] and [2], so at least three lines are expected.
		if(system.racingLines == null || system.racingLines.Length == 0) return;
		
		bool check = false;
		for(int i = 0; i < othersAi.Count; i++)
		{
			if(myAi.proRacingAI.racingLine != othersAi[i].proRacingAI.racingLine) continue;
							
			// Only cars strictly ahead within the window count; the first one found ends the
			// search.
			if(othersChecker[i].TrackPercentage > myChecker.TrackPercentage)
			{
				if(othersChecker[i].TrackPercentage < myChecker.TrackPercentage + length*5f)
				{
					check = true;
					break;
				}
			}
		}
		
		if(check)
		{
			if(myAi.proRacingAI.racingLine == system.racingLines[0])
			{
				// The integer Random.Range excludes its upper bound, giving 0..9, so each side
				// line is chosen with a 50% chance.
				int num = UnityEngine.Random.Range(0, 10);
                      
               	if(num < 5)
               	{
                   	int index = myAi.proRacingAI.IndexOfRacingLine(system.racingLines[1]);
                      
                   	myAi.proRacingAI.currentRacingLine = index;
               	}
               	else
               	{
                   	int index = myAi.proRacingAI.IndexOfRacingLine(system.racingLines[2]);
                      
                   	myAi.proRacingAI.currentRacingLine = index;
                }
			}
			else
			{
				int index = myAi.proRacingAI.IndexOfRacingLine(system.racingLines[0]);
                      
                myAi.proRacingAI.currentRacingLine = index;
			}
		}
	}
}
