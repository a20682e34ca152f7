/*
 * Draws a debug race summary for the player vehicle. A button toggles a scrollable table with one
 * row per race lap, showing that vehicle's sector times, lap times and total time, coloured by
 * personal and absolute bests. Awake resolves the vehicle and builds the styles once. OnGUI
 * queries the checkpoint manager directly on every call and caches nothing between calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestRaceSummary : MonoBehaviour {
	
	public Rigidbody playerVehicle;
	/// <summary>
	/// The default button sits at x 440, beside the 440-wide live timing button, and the panel
	/// rectangle equals that board's, so both panels occupy the same screen area.
	/// </summary>
	public Rect buttonRect = new Rect(440, 0, 440, 50);
	public Rect panelRect = new Rect(0, 50, 880, 350);
	public Vector2 cellSize = new Vector2(125, 30);
	public bool showRaceSummary = false;
	public GUISkin skin;
	public string headerStyle;
	public string normalTextStyle;
	public string personalBestTimeStyle;
	public string absoluteBestTimeStyle;
	
	protected GUIStyle headerGUIStyle = null;
	protected GUIStyle normalTextGUIStyle = null;
	protected GUIStyle personalBestTimeGUIStyle = null;
	protected GUIStyle absoluteBestTimeGUIStyle = null;
	protected Vector2 scrollPosition = new Vector2();
	protected VehicleInterface playerVehicleInterface = null;

	void Awake()
	{
		// Resolves the player vehicle the same way as the live timing board, so with several
		// PLAYER vehicles the last found is used.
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
	    
		if (GUI.Button(buttonRect, "Race Summary"))
		{
			showRaceSummary = !showRaceSummary;
		}
		
		if (showRaceSummary && playerVehicleInterface != null)
		{
			GUIStyle gs = null;
			
			int currentLap = cm.GetCurrentLap(playerVehicleInterface);
			int sectorCount = cm.checkpoints.Count;
			float marginSize = 0.05f * Mathf.Min(panelRect.width, panelRect.height);
			// The inner height has one row per race lap plus five for headers and the total. For
			// example, 10 laps at 30 pixels give 450 pixels, which scrolls inside a 315-pixel
			// viewport. The width is one column per sector plus the lap number and lap time
			// columns.
			float innerHeight = cellSize.y * (cm.laps + 5);
			float innerWidth = cellSize.x * (sectorCount + 2);
	        
			GUI.Box(panelRect, string.Empty);
			scrollPosition = GUI.BeginScrollView(
					new Rect(panelRect.x+marginSize, panelRect.y+marginSize, panelRect.width-2*marginSize, panelRect.height-2*marginSize), 
					scrollPosition, new Rect(0, 0, innerWidth, innerHeight));
			
			GUI.Label(new Rect(r), "VEHICLE:", headerGUIStyle);
			
			r.x += r.width;
			GUI.Label(new Rect(r), playerVehicleInterface.GetGameObject().name, headerGUIStyle);
			
	        // The LAPS label starts in column sectorCount, so its value lands in the lap time
	        // column, the last one.
	        r.x = r.width * sectorCount;
	        GUI.Label(new Rect(r), "LAPS:", headerGUIStyle);
	        r.x += r.width;
	        GUI.Label(new Rect(r), currentLap + " / " + cm.laps, headerGUIStyle);
	        
			r.x = 0; r.y += 2 * r.height;
	        GUI.Label(new Rect(r), "Lap", headerGUIStyle);
	        r.x += r.width;
	        
	        for (int j = 0; j < sectorCount; j++)
	        {
	        	GUI.Label(new Rect(r), "Sector " + (j + 1), headerGUIStyle);
	        	r.x += r.width;
	        }
	        
	        GUI.Label(new Rect(r), "Lap Time", headerGUIStyle);
	        
	        // r2 writes lap numbers for every race lap down the first column, while r walks only
	        // the rows that have data. Both start from the header row, so the two stay aligned.
	        Rect r2 = new Rect(r);
	        r2.x = 0;
	        
	        for (int i = 0; i < cm.laps; i++)
	        {
	        	r2.y += r2.height;
	        	GUI.Label(new Rect(r2), (i + 1).ToString(), normalTextGUIStyle);
	        }
	        
	        // Rows cover lap indices 0 through currentLap, capped at the race's lap count. A lap
	        // with no first-sector time still advances r.y, keeping its row aligned with its
	        // number. Each lap's sectors stop at the first missing time.
	        for (int i = 0; i <= currentLap && i < cm.laps; i++)
	        {
				r.y += r.height;
				r.x = r.width;
				
		        for (int j = 0; j < sectorCount; j++)
		        {
		        	float? sectorTime = cm.GetSectorTime(playerVehicleInterface, i, j);
		            if (sectorTime == null)
		            	break;
					
					// A time counts as a personal best when this lap index equals the vehicle's
					// best-sector lap. It is an absolute best only if the vehicle also holds the
					// overall best for that sector.
					bool isPersonalBestSectorTime = i == cm.GetPersonalBestSectorLap(playerVehicleInterface, j);
					bool isAbsoluteBestSectorTime = 
						isPersonalBestSectorTime && 
						playerVehicleInterface == cm.GetAbsoluteBestSectorVehicle(j);
					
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
		        
		        float? lapTime = cm.GetLapTime(playerVehicleInterface, i);
				if (lapTime != null)
				{
					bool isPersonalBestLapTime = i == cm.GetPersonalBestLap(playerVehicleInterface);
					bool isAbsoluteBestLapTime = 
						isPersonalBestLapTime && 
							playerVehicleInterface == cm.GetAbsoluteBestLapVehicle();
					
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
					
					r.x = r.width * (sectorCount + 1);
		        	GUI.Label(new Rect(r), TimeHelper.ToString(lapTime.Value), gs);
				}
	        }
	        
	        // The total goes two rows below the last lap number: the label in column sectorCount
	        // and the value in the lap time column. The value is skipped while no total exists
	        // yet.
	        r2.x = r.width * sectorCount;
	        r2.y += 2 * r2.height;
	        GUI.Label(new Rect(r2), "TOTAL TIME:", headerGUIStyle);
	        
	        float? totalTime = cm.GetTotalTime(playerVehicleInterface);
	        
	        if (totalTime != null)
	        {
	        	r2.x += r2.width;
	        	GUI.Label(new Rect(r2), TimeHelper.ToString(totalTime.Value), headerGUIStyle);
	        }
			
			GUI.EndScrollView();
		}
	}
}
