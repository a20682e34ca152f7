/*
 * Draws a debug live-timing board with Unity's immediate-mode GUI. A button toggles a scrollable
 * table that lists vehicles in race order, each with its current-lap sector times, last lap time
 * and gap to the leader. Update refreshes a cached fast classification every tenth frame, and
 * OnGUI, which can run several times per frame, only reads that cached array. Awake resolves the
 * player vehicle and builds the text styles once. The leader's row is drawn separately because its
 * last column holds total race time rather than a gap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TestLiveTiming : MonoBehaviour {
	
	public Rigidbody playerVehicle;
	public Rect buttonRect = new Rect(0, 0, 440, 50);
	public Rect panelRect = new Rect(0, 50, 880, 350);
	public Vector2 cellSize = new Vector2(115, 30);
	public bool showLiveTimming = false;
	public GUISkin skin;
	public string headerStyle;
	public string normalTextStyle;
	public string playerVehicleStyle;
	public string personalBestTimeStyle;
	public string absoluteBestTimeStyle;
	
	protected GUIStyle headerGUIStyle = null;
	protected GUIStyle normalTextGUIStyle = null;
	protected GUIStyle playerVehicleGUIStyle = null;
	protected GUIStyle personalBestTimeGUIStyle = null;
	protected GUIStyle absoluteBestTimeGUIStyle = null;
	protected Vector2 scrollPosition = new Vector2();
	protected VehicleInterface playerVehicleInterface = null;
	protected VehicleInterface[] clasification = null;
	protected int count = 0;


	/// <summary>
	/// Orders race entries. Nulls sort last, and more completed laps sort first. On equal laps, the
	/// lower total time at that lap sorts first, and a missing time sorts after a present one. For
	/// example, r1 with 3 completed laps against r2 with 2 returns -1, putting r1 ahead.
	/// </summary>
	protected int LapToLapComparison(RaceInformation r1, RaceInformation r2)
	{
		if (r1 == null && r2 == null)
			return 0;
		if (r1 == null)
			return 1;
		if (r2 == null)
			return -1;
		
		BaseCheckpointManager cm = BaseCheckpointManager.instance;
		int lapR1 = cm.GetLastCompletedLap(r1.vehicle);
		int lapR2 = cm.GetLastCompletedLap(r2.vehicle);
		
		if (lapR1 < lapR2)
			return 1;
		
		if (lapR1 > lapR2)
			return -1;
		
		float? timeR1 = cm.GetTotalTime(r1.vehicle, lapR1);
		float? timeR2 = cm.GetTotalTime(r2.vehicle, lapR2);
		
		if (timeR1 == null && timeR2 == null)
			return 0;
		
		if (timeR1 == null)
			return 1;
		
		if (timeR2 == null)
			return -1;
		
		if (timeR1 != null && timeR2 != null && timeR1.Value < timeR2.Value)
			return -1;
		
		if (timeR1 != null && timeR2 != null && timeR1.Value > timeR2.Value)
			return 1;
		
		return 0;
	}
	
	void Update()
	{
		// count reaches 10 and resets, so clasification stays null until the tenth Update. Until
		// then the panel is hidden even when toggled on.
		count++;
		if (count == 10)
		{
			clasification = BaseCheckpointManager.instance.GetFastClasification();
			count = 0;
		}
	}

	void Awake()
	{
		// Uses the vehicle behind the assigned rigidbody if one is found. Otherwise it takes the
		// first vehicle found and switches to any whose type is PLAYER. The loop never breaks, so
		// with several PLAYER vehicles the last one wins.
		playerVehicleInterface = ProRacingAI.GetVehicleInterface(playerVehicle);
		
		if (playerVehicleInterface == null)
		{
			List<VehicleInterface> vehicles = ProRacingAI.FindVehicles();
			
			if (vehicles.Count > 0)
			{
				playerVehicleInterface = vehicles[0];
				
				if (playerVehicleInterface.GetProRacingAI().vehicleType != ProRacingAI.VehicleType.PLAYER)
				{
					for (int i = 1; i < vehicles.Count; i++)
					{
						if (vehicles[i].GetProRacingAI().vehicleType == ProRacingAI.VehicleType.PLAYER)
						{
							playerVehicleInterface = vehicles[i];
						}
					}
				}
			}
		}
		
		// Each style copies the skin's named style when it exists. A missing name, or no skin at
		// all, falls back to a plain style with a fixed colour: white for header and text, cyan
		// for the player, green for personal bests and pink for absolute bests.
		if (skin != null)
		{
			GUIStyle g = skin.FindStyle(headerStyle);
			
			if (g != null)
			{
				headerGUIStyle = new GUIStyle(g);
			}
			else
			{
				headerGUIStyle = new GUIStyle();
				headerGUIStyle.normal.textColor = Color.white;
			}
			
			g = skin.FindStyle(normalTextStyle);
			
			if (g != null)
			{
				normalTextGUIStyle = new GUIStyle(g);
			}
			else
			{
				normalTextGUIStyle = new GUIStyle();
				normalTextGUIStyle.normal.textColor = Color.white;
			}
			
			g = skin.FindStyle(playerVehicleStyle);
			
			if (g != null)
			{
				playerVehicleGUIStyle = new GUIStyle(g);
			}
			else
			{
				playerVehicleGUIStyle = new GUIStyle();
				playerVehicleGUIStyle.normal.textColor = Color.cyan;
			}
			
			g = skin.FindStyle(personalBestTimeStyle);
			
			if (g != null)
			{
				personalBestTimeGUIStyle = new GUIStyle(g);
			}
			else
			{
				personalBestTimeGUIStyle = new GUIStyle();
				personalBestTimeGUIStyle.normal.textColor = Color.green;
			}
			
			g = skin.FindStyle(absoluteBestTimeStyle);
			
			if (g != null)
			{
				absoluteBestTimeGUIStyle = new GUIStyle(g);
			}
			else
			{
				absoluteBestTimeGUIStyle = new GUIStyle();
				absoluteBestTimeGUIStyle.normal.textColor = new Color(1, 0.5f, 1, 1);
			}
		}
		else
		{
			headerGUIStyle = new GUIStyle();
			headerGUIStyle.normal.textColor = Color.white;
			
			normalTextGUIStyle = new GUIStyle();
			normalTextGUIStyle.normal.textColor = Color.white;
			
			playerVehicleGUIStyle = new GUIStyle();
			playerVehicleGUIStyle.normal.textColor = Color.cyan;
			
			personalBestTimeGUIStyle = new GUIStyle();
			personalBestTimeGUIStyle.normal.textColor = Color.green;
			
			absoluteBestTimeGUIStyle = new GUIStyle();
			absoluteBestTimeGUIStyle.normal.textColor = new Color(1, 0.5f, 1, 1);
		}
	}

	void OnGUI()
	{
		Rect r = new Rect(0, 0, cellSize.x, cellSize.y);
		BaseCheckpointManager cm = BaseCheckpointManager.instance;
	    
		if (GUI.Button(buttonRect, "Live Timming"))
		{
			showLiveTimming = !showLiveTimming;
		}
		
		if (showLiveTimming && clasification != null)
		{
			// The inner scroll area has one column per checkpoint plus four: position, driver, lap
			// time and gap. For example, 3 checkpoints with 115-pixel cells give 805 pixels. The
			// margin is 5% of the panel's smaller side, so 17.5 pixels for 880 by 350.
			int sectorCount = cm.checkpoints.Count;
			float marginSize = 0.05f * Mathf.Min(panelRect.width, panelRect.height);
			float innerHeight = cellSize.y * (clasification.Length + 2);
			float innerWidth = cellSize.x * (sectorCount+4);
		    
			GUIStyle gs = null;
			
			GUI.Box(panelRect, string.Empty);
			scrollPosition = GUI.BeginScrollView(
					new Rect(panelRect.x+marginSize, panelRect.y+marginSize, panelRect.width-2*marginSize, panelRect.height-2*marginSize), 
					scrollPosition, new Rect(0, 0, innerWidth, innerHeight));
			
			
			if (clasification.Length > 0)
			{
				// The LAPS header shows the leader's lap count. The leader's cached manager values
				// (prai, lap data) are reused later when computing every other row's gap.
				VehicleInterface v = clasification[0];
				ProRacingAI prai = v.GetProRacingAI();
				int currentLap = cm.GetCurrentLap(v);
				int sector = cm.GetLastCompletedSector(v);

				VehicleInterface bestTimeVehicle = cm.GetAbsoluteBestLapVehicle();
				
				GUI.Label(new Rect(r), "LAPS:", headerGUIStyle);
				
		        r.x += r.width;
		        GUI.Label(new Rect(r), currentLap + " / " + cm.laps, headerGUIStyle);
				// Skips one cell so that BEST LAP starts in the fourth column.
				r.x += 2*r.width;
				
				GUI.Label(new Rect(r), "BEST LAP:", headerGUIStyle);
						
				if (bestTimeVehicle != null)
				{
					int bestTimeLap = cm.GetPersonalBestLap(bestTimeVehicle);
					float? bestTime = cm.GetLapTime(bestTimeVehicle, bestTimeLap);
					
					if (bestTime != null)
					{
		        	
			        	r.x += r.width;
						GUI.Label(new Rect(r), bestTimeVehicle.GetGameObject().name, absoluteBestTimeGUIStyle);
			        	r.x += r.width;
			        	GUI.Label(new Rect(r), TimeHelper.ToString(bestTime.Value), absoluteBestTimeGUIStyle);
			        	r.x += r.width;
	        			// The label adds 1 to the stored lap index, matching how sector and lap
	        			// indices are shown elsewhere.
	        			GUI.Label(new Rect(r), "ON LAP " + (bestTimeLap+1), normalTextGUIStyle);
					}
				}
				
				r.x = 0; r.y += 2 * r.height;
				
				GUI.Label(new Rect(r), "Position", headerGUIStyle);
		        r.x += r.width;
		        GUI.Label(new Rect(r), "Driver", headerGUIStyle);
				r.x += r.width;
				
		        for (int j = 0; j < sectorCount; j++)
		        {
		        	GUI.Label(new Rect(r), "Sector " + (j + 1), headerGUIStyle);
		        	r.x += r.width;
		        }
				
		        GUI.Label(new Rect(r), "Lap Time", headerGUIStyle);
				r.x += r.width;
				GUI.Label(new Rect(r), "Gap", headerGUIStyle);
				r.y += r.height;
				r.x = 0;
				
				gs = normalTextGUIStyle;
				
				if (v.Equals(playerVehicleInterface))
				{
					gs = playerVehicleGUIStyle;
				}
				
				GUI.Label(new Rect(r), "1", gs);
		        r.x += r.width;
		        GUI.Label(new Rect(r), v.GetGameObject().name, gs);
		        r.x += r.width;
		        
		        // When the last completed sector is the final one, the row shows the previous
		        // lap's sectors. For example, with 3 sectors and sector 2 done on lap 4, lap 3's
		        // times appear; otherwise sectors 0 through the last completed one of the current
		        // lap are shown. The loop stops at the first sector with no time.
		        int lastLapForScore = currentLap;
		        if (sector == sectorCount - 1)
		        	lastLapForScore--;
		        
		        for (int j = 0; j <= sector; j++)
		        {
		        	float? sectorTime = cm.GetSectorTime(v, lastLapForScore, j);
		            if (sectorTime == null)
		            	break;
					
					// An absolute best also has to be this vehicle's personal best on this same
					// lap. The same three-way choice picks the style for lap times below.
					bool isPersonalBestSectorTime = lastLapForScore == cm.GetPersonalBestSectorLap(v, j);
					bool isAbsoluteBestSectorTime = 
						isPersonalBestSectorTime && v == cm.GetAbsoluteBestSectorVehicle(j);
					
					if (isAbsoluteBestSectorTime)
					{
						gs = absoluteBestTimeGUIStyle;
					}
					else if (isPersonalBestSectorTime)
					{
						gs = personalBestTimeGUIStyle;
					}
					else
					{
						gs = normalTextGUIStyle;
					}
					
		        	GUI.Label(new Rect(r), TimeHelper.ToString(sectorTime.Value), gs);
		        	r.x += r.width;
		        }
				
				float? lapTime = cm.GetLapTime(v, currentLap-1);
				if (lapTime != null)
				{
					bool isPersonalBestLapTime = currentLap-1 == cm.GetPersonalBestLap(v);
					bool isAbsoluteBestLapTime = isPersonalBestLapTime && v == bestTimeVehicle;

					if (isAbsoluteBestLapTime)
					{
						gs = absoluteBestTimeGUIStyle;
					}
					else if (isPersonalBestLapTime)
					{
						gs = personalBestTimeGUIStyle;
					}
					else
					{
						gs = normalTextGUIStyle;
					}
					
					// The lap time and total columns are placed by absolute x, so they stay
					// aligned when fewer sector cells were drawn. Lap time goes in column
					// sectorCount+2 and the last column is sectorCount+3.
					r.x = r.width * (sectorCount + 2);
		        	GUI.Label(new Rect(r), TimeHelper.ToString(lapTime.Value), gs);
				}
				
		        float? totalTime = cm.GetTotalTime(v);
		        
		        if (totalTime != null)
		        {
		        	r.x = r.width * (sectorCount + 3);
		        	GUI.Label(new Rect(r), TimeHelper.ToString(totalTime.Value), normalTextGUIStyle);
		        }
				
				r.y += r.height;
				r.x = 0;
				
				for (int i = 1; i < clasification.Length; i++)
				{
					VehicleInterface vi = clasification[i];
					
					gs = normalTextGUIStyle;
					
					if (vi.Equals(playerVehicleInterface))
					{
						gs = playerVehicleGUIStyle;
					}
					
					GUI.Label(new Rect(r), (i + 1).ToString(), gs);
			        r.x += r.width;
			        GUI.Label(new Rect(r), vi.GetGameObject().name, gs);
			        r.x += r.width;
			        
			        int viCurrentLap = cm.GetCurrentLap(vi);
			        int viSector = cm.GetLastCompletedSector(vi);
			        // Picks which lap's sectors to show, using the same rule as the leader's row.
			        int viPrevBestSectorLap = viCurrentLap;
			        
			        if (viSector == sectorCount - 1)
			        	viPrevBestSectorLap--;
			        
			        for (int j = 0; j <= viSector; j++)
			        {
			        	float? sectorTime = cm.GetSectorTime(vi, viPrevBestSectorLap, j);
			            if (sectorTime == null)
			            	break;
						
						bool isPersonalBestSectorTime = viPrevBestSectorLap == cm.GetPersonalBestSectorLap(vi, j);
						bool isAbsoluteBestSectorTime = 
							isPersonalBestSectorTime && vi == cm.GetAbsoluteBestSectorVehicle(j);
						
						if (isAbsoluteBestSectorTime)
						{
							gs = absoluteBestTimeGUIStyle;
						}
						else if (isPersonalBestSectorTime)
						{
							gs = personalBestTimeGUIStyle;
						}
						else
						{
							gs = normalTextGUIStyle;
						}
						
			        	GUI.Label(new Rect(r), TimeHelper.ToString(sectorTime.Value), gs);
			        	r.x += r.width;
			        }
					
					lapTime = cm.GetLapTime(vi, viCurrentLap-1);
					if (lapTime != null)
					{
						bool isPersonalBestLapTime = viCurrentLap-1 == cm.GetPersonalBestLap(vi);
						bool isAbsoluteBestLapTime = isPersonalBestLapTime && vi == bestTimeVehicle;
						
						if (isAbsoluteBestLapTime)
						{
							gs = absoluteBestTimeGUIStyle;
						}
						else if (isPersonalBestLapTime)
						{
							gs = personalBestTimeGUIStyle;
						}
						else
						{
							gs = normalTextGUIStyle;
						}
						
						r.x = r.width * (sectorCount + 2);
			        	GUI.Label(new Rect(r), TimeHelper.ToString(lapTime.Value), gs);
					}
					
					r.x = r.width * (sectorCount + 3);
					ProRacingAI viprai = vi.GetProRacingAI();
					// Estimates the gap as the completed-lap difference plus the track-progress
					// difference to the leader, times the leader's track length, divided by this
					// car's speed (floored at 1 to avoid division by zero), then clamped at 0. For
					// example, a difference of 0.25 on a 4000 track at speed 50 gives 1000 / 50 =
					// 20.
					float dTime = Mathf.Max(0f, (cm.GetLastCompletedLap(v) - 
						cm.GetLastCompletedLap(vi) + prai.trackPercentage - viprai.trackPercentage) * 
						prai.racingLine.trackLength /
						Mathf.Max(1, viprai.speed));
					
					GUI.Label(new Rect(r), "+ " + TimeHelper.ToString(dTime), normalTextGUIStyle);
			        
					r.y += r.height;
					r.x = 0;
				}
			}
			
			GUI.EndScrollView();
		}
	}
}
