/*
 * Provides switches that hide, deactivate or retune parts of the running scene one at a time, so
 * the cost of each part can be judged. Start looks up the target objects by name and writes each
 * button label; every toggle method then flips its target and rewrites its label to name the next
 * action. Objects that a toggle gathers itself are kept in a list, and a non-empty list means the
 * change is in effect, so the next call restores those objects and clears the list. Update undoes
 * the hide-all-GUI action after ten seconds and shows the performance panel again five seconds
 * after it is hidden.
 */
using UnityEngine;

public class RacingPerformanceChecker : MonoBehaviour
{
		private GameObject terrain;
		/// <summary>
		/// Cars deactivated by HideAICars; this list is the only way back to them, because
		/// FindObjectsOfType skips inactive objects.
		/// </summary>
		private System.Collections.Generic.List<GameObject> deactivatedCars;

		private GameObject teamChannel;
		private System.Collections.Generic.List<Material> convertedMaterials;

		private System.Collections.Generic.List<GameObject> sideObjects;
		private System.Collections.Generic.List<GameObject> roadObjects;

		/// <summary>
		/// Renderers disabled by HideAllObjects; the next call re-enables them and clears the list.
		/// </summary>
		private System.Collections.Generic.List<Renderer> allHidenObjects;

		private GameObject waterObject;

		private GameObject miniMap;

		private System.Collections.Generic.List<GameObject> guiObjects;
		private System.Collections.Generic.List<Camera> guiFixedCameras;
		/// <summary>
		/// Seconds since the GUI objects were hidden; it only advances while guiObjects is
		/// non-empty.
		/// </summary>
		private float guiHiddenElapsed;

		private GameObject racingHud;
		private GameObject scoringGui;
		private GameObject inputGui;

		private GameObject performanceGui;
		/// <summary>
		/// Seconds the performance panel has been inactive; reset when Update reactivates it.
		/// </summary>
		private float performanceHiddenElapsed;
		
		public UILabel terrainLabel;

		public UILabel carsLabel;

		public UILabel teamChannelLabel;

		public UILabel materialsLabel;

		public UILabel sideLable;

		public UILabel roadLabel;

		public UILabel objectsLabel;

		public UILabel waterLabel;
		
		public UILabel miniMapLabel;

		public UILabel guiLabel;
		public UILabel guiFixLabel;

		public UILabel mapDistanceLabel;
		public UILabel pixelErrorLabel;
		public UILabel textureScaleLabel;

		public UILabel racingHudLabel;
		public UILabel scoreLabel;
		public UILabel inputLabel;
		
		public UILabel performanceLabel;
		
		// Use this for initialization
		void Start ()
		{
				// GameObject.Find only returns active objects, so any target that is inactive at
				// this point stays null and its toggle does nothing.
				terrain = GameObject.Find ("Terrain");
				deactivatedCars = new System.Collections.Generic.List<GameObject> ();

				teamChannel = GameObject.Find ("teamChannel");
				convertedMaterials = new System.Collections.Generic.List<Material> ();

				sideObjects = new System.Collections.Generic.List<GameObject> ();
				roadObjects = new System.Collections.Generic.List<GameObject> ();

				allHidenObjects = new System.Collections.Generic.List<Renderer> ();

				waterObject = GameObject.Find ("Daylight Water");
				
				miniMap = GameObject.Find ("miniMap");

				guiObjects = new System.Collections.Generic.List<GameObject> ();
				guiFixedCameras = new System.Collections.Generic.List<Camera> ();

				racingHud = GameObject.Find ("racingSystem");
				scoringGui = GameObject.Find ("Scorring");
				inputGui = GameObject.Find ("JSInGameMenu");
				
				// The slash-separated path finds the child named UI Root (2D) under
				// performanceChecker.
				performanceGui = GameObject.Find ("performanceChecker/UI Root (2D)");

				GameObject MAIN = GameObject.Find("MAIN");
				
				terrainLabel.text = "Hide Terrain";
				carsLabel.text = "DeActivate Cars";
				teamChannelLabel.text = "DeActivate Team Channel";
				materialsLabel.text = "Convert Materials To Mobile";
				sideLable.text = "Hide Sides";
				roadLabel.text = "Hide Road";
				objectsLabel.text = "Hide All Objects";
				waterLabel.text = "Hide Water";
				miniMapLabel.text = "DeActivate MiniMap";
				guiLabel.text = "Hide GUI";
				guiFixLabel.text = "Fix NGUI cameras";

				mapDistanceLabel.text = "Map Distance";
				pixelErrorLabel.text = "pixel Error";
				textureScaleLabel.text = "TextureScale";

				racingHudLabel.text = "Hide Racing Hud";
				scoreLabel.text = "Hide Scoring Menu";
				inputLabel.text = "Hide Input Menu";
				
				performanceLabel.text = "Hide Performance Menu";
		}
	
		// Update is called once per frame
		void Update ()
		{
				// After more than 10 seconds hidden, every object recorded by HideAllGUI is
				// reactivated and the list is emptied, which also stops the timer.
				if (guiObjects.Count > 0) {
						guiHiddenElapsed += Time.deltaTime;
						if (guiHiddenElapsed > 10) {
								guiHiddenElapsed = 0;
								foreach (GameObject go in guiObjects) {
										go.SetActiveRecursively (true);
								}
								guiObjects.Clear();
						}

		}
				
				// Reactivates the performance panel once it has been inactive for over 5 seconds,
				// whichever method hid it.
				if(!performanceGui.active)
				{
						performanceHiddenElapsed += Time.deltaTime;
						if(performanceHiddenElapsed > 5)
						{
								performanceHiddenElapsed = 0;
								performanceGui.SetActiveRecursively(true);
						}
				}
		}

		private void HideShowTerrain ()
		{
				if (terrain != null) {
						// The new state is the inverse of the current one, and the label then
						// names the opposite action: for example, active terrain is hidden and the
						// label reads Show Terrain.
						bool stat = !terrain.active;
						if( (Manager.Instance != null) && (!Manager.Instance.Release) )
						{
								Debug.Log("Terrain state is "+stat);
						}
						terrain.SetActiveRecursively (stat);
						if (stat) {
								terrainLabel.text = "Hide Terrain";
						} else {
								terrainLabel.text = "Show Terrain";
						}
				}
		}

		private void HideAICars ()
		{
				// A non-empty list means the cars are off, so they are reactivated; otherwise
				// every object with AI4EdyVehiclePhysics is deactivated and recorded.
				if (deactivatedCars.Count > 0) {
						carsLabel.text = "DeActivate Cars";
						foreach (GameObject go in deactivatedCars) {
								go.SetActiveRecursively (true);
						}
						deactivatedCars.Clear ();
				} else {
						carsLabel.text = "Activate Cars";
						AI4EdyVehiclePhysics[] edys = (AI4EdyVehiclePhysics[]) GameObject.FindObjectsOfType(typeof(AI4EdyVehiclePhysics));
						foreach (AI4EdyVehiclePhysics s in edys) {
								s.gameObject.SetActiveRecursively (false);
								deactivatedCars.Add (s.gameObject);
						}
				}
		}
		
		private void HideTeamChannel ()
		{
				if (teamChannel != null) {
						bool stat = !teamChannel.active;
						
						teamChannel.SetActiveRecursively(stat);
						if(stat){
								teamChannelLabel.text = "DeActivate Team Channel";
						}else{
								teamChannelLabel.text = "Activate Team Channel";
						}
				}
		}

		private void ConvertMaterials ()
		{
				// Restoring sets each recorded material to the Diffuse shader, whatever Diffuse
				// variant it used before.
				if (convertedMaterials.Count > 0) {
						materialsLabel.text = "Convert Materials To Mobile";
						foreach (Material m in convertedMaterials) {
								m.shader = Shader.Find ("Diffuse");
						}
						convertedMaterials.Clear ();
				} else {
						materialsLabel.text = "Convert Materials To PC";
						// Every material whose shader name contains Diffuse, such as Bumped
						// Diffuse, is switched to Mobile/VertexLit and recorded for the way back;
						// Renderer.materials hands out per-renderer material instances.
						Renderer[] rens = (Renderer[]) GameObject.FindObjectsOfType (typeof(Renderer));
						foreach (Renderer r in rens) {
								foreach (Material m in r.materials) {
										if (m.shader.name.Contains ("Diffuse")) {
												m.shader = Shader.Find ("Mobile/VertexLit");
												convertedMaterials.Add (m);
										}
								}
						}
				}
		}
		
		/// <summary>
		/// Hides the two side walls found by name and records whichever of them exist; if neither
		/// is found, the list stays empty while the label still reads Show Sides.
		/// </summary>
		private void HideSides ()
		{
				if (sideObjects.Count > 0) {
						sideLable.text = "Hide Sides";
						foreach (GameObject go in sideObjects) {
								go.SetActiveRecursively (true);
						}
						sideObjects.Clear ();
				} else {
						sideLable.text = "Show Sides";
						GameObject side1 = GameObject.Find ("SideWallLeftProc");
						if (side1 != null) {
								side1.SetActiveRecursively (false);
								sideObjects.Add (side1);
						}
						
						GameObject side2 = GameObject.Find ("SideWallRight1Proc");
						if (side2 != null) {
								side2.SetActiveRecursively (false);
								sideObjects.Add (side2);
						}
				}
		}
		
		/// <summary>
		/// Follows the same pattern as HideSides, for the track objects TerrainTrack1 and road.
		/// </summary>
		private void HideRoad ()
		{
				if (roadObjects.Count > 0) {
						roadLabel.text = "Hide Road";
						foreach (GameObject go in roadObjects) {
								go.SetActiveRecursively (true);
						}
						roadObjects.Clear ();
				} else {
						roadLabel.text = "Show Road";
						GameObject road1 = GameObject.Find ("TerrainTrack1");
						if (road1 != null) {
								road1.SetActiveRecursively (false);
								roadObjects.Add (road1);
						}
						
						GameObject road2 = GameObject.Find ("road");
						if (road2 != null) {
								road2.SetActiveRecursively (false);
								roadObjects.Add (road2);
						}
				}
		}

		private void HideAllObjects ()
		{
				if (allHidenObjects.Count > 0) {
						objectsLabel.text = "Hide All Objects";
						foreach (Renderer r in allHidenObjects) {
								r.enabled = true;
						}
						allHidenObjects.Clear ();
				} else {
						objectsLabel.text = "Show All Objects";
						// Disables the renderer of every active object and records it, so
						// restoring only touches renderers hidden by this call.
						Renderer[] rens = (Renderer[]) GameObject.FindObjectsOfType (typeof(Renderer));
						foreach (Renderer r in rens) {
								r.enabled = false;
								allHidenObjects.Add (r);
						}
				}
		}

		private void HideShowWater ()
		{
				if (waterObject != null) {
						bool stat = ! waterObject.active;

						waterObject.SetActiveRecursively (stat);
						if (stat) {
								waterLabel.text = "Hide Water";
						} else {
								waterLabel.text = "Show Water";
						}
				}
		}

		private void HideShowMiniMap ()
		{
				if (miniMap != null) {
						bool stat = ! miniMap.active;
						
						miniMap.SetActiveRecursively (stat);
						if (stat) {
								miniMapLabel.text = "DeActivate MiniMap";
						} else {
								miniMapLabel.text = "Activate MiniMap";
						}
				}
		}
		
		/// <summary>
		/// Hides whichever of the racing, scoring, input and performance UI objects exist and
		/// appends them to guiObjects, and Update brings them back after ten seconds. Repeated
		/// calls append them again, which only repeats the reactivation.
		/// </summary>
		private void HideAllGUI ()
		{
				GameObject racingSystem = GameObject.Find ("racingSystem");
				if (racingSystem != null) {
						guiObjects.Add (racingSystem);
						racingSystem.SetActiveRecursively (false);
				}

				GameObject scorring = GameObject.Find ("Scorring");
				if (scorring != null) {
						guiObjects.Add (scorring);
						scorring.SetActiveRecursively (false);
				}

				GameObject JSInGameMenu = GameObject.Find ("JSInGameMenu");
				if (JSInGameMenu != null) {
						guiObjects.Add (JSInGameMenu);
						JSInGameMenu.SetActiveRecursively (false);
				}

				GameObject performanceChecker = GameObject.Find ("performanceChecker/UI Root (2D)");
				if (performanceChecker != null) {
						guiObjects.Add (performanceChecker);
						performanceChecker.SetActiveRecursively (false);
				}
		}
		
		/// <summary>
		/// Sets every camera not named MainCamera to clear nothing and records it; undoing sets
		/// those cameras to clear depth only, not to their earlier flags.
		/// </summary>
		private void FixNGUI ()
		{
				if (guiFixedCameras.Count > 0) {
						guiFixLabel.text = "Fix NGUI cameras";
						foreach (Camera cam in guiFixedCameras) {
								cam.clearFlags = CameraClearFlags.Depth;
						}
						guiFixedCameras.Clear ();
				} else {
						guiFixLabel.text = "Un Fix NGUI cameras";
						Camera[] cams = (Camera[])GameObject.FindObjectsOfType (typeof(Camera));
						foreach (Camera cam in cams) {
								if (cam.gameObject.name != "MainCamera") {
										cam.clearFlags = CameraClearFlags.Nothing;
										guiFixedCameras.Add (cam);
								}
						}
				}
		}

		private void ChangeTerrainDetails ()
		{
				if (terrain != null) {
						Terrain t = terrain.GetComponent<Terrain>();
						// Toggles basemapDistance: exactly 0 becomes 2000, and any other value
						// becomes 0.
						if (t.basemapDistance == 0) {
								mapDistanceLabel.text = "Map Distance is 2000";
								t.basemapDistance = 2000;
						} else {
								mapDistanceLabel.text = "Map Distance is 0";
								t.basemapDistance = 0;
						}
				}
		}
		
		private void ChangePixelsError ()
		{
				if (terrain != null) {
						Terrain t = terrain.GetComponent<Terrain>();
						
						// Exactly 1 becomes 200 and any other value becomes 1, so a terrain
						// starting at 5 goes to 1 on the first call.
						if (t.heightmapPixelError == 1) {
								t.heightmapPixelError = 200;
								pixelErrorLabel.text = "pixel Error is 200";
						} else {
								t.heightmapPixelError = 1;
								pixelErrorLabel.text = "pixel Error is 1";
						}
				}
		}
		
		private void changeTexturesScale ()
		{
				if (terrain != null) {
						// The x scale of the first material picks the next step for all materials:
						// below 2 gives 50, below 51 gives 100, below 101 gives 150, and anything
						// higher gives 1, so repeated calls cycle through 1, 50, 100, 150 and back
						// to 1.
						if (terrain.renderer.material.mainTextureScale.x < 2) {
								textureScaleLabel.text = "Texture Scale is 50";
								foreach (Material m in terrain.renderer.materials) {
										m.mainTextureScale = new Vector2 (50, 50);
								}
						} else if (terrain.renderer.material.mainTextureScale.x < 51) {
								textureScaleLabel.text = "Texture Scale is 100";
								foreach (Material m in terrain.renderer.materials) {
										m.mainTextureScale = new Vector2 (100, 100);
								}
						} else if (terrain.renderer.material.mainTextureScale.x < 101) {
								textureScaleLabel.text = "Texture Scale is 150";
								foreach (Material m in terrain.renderer.materials) {
										m.mainTextureScale = new Vector2 (150, 150);
								}
						} else {
								textureScaleLabel.text = "Texture Scale is 1";
								foreach (Material m in terrain.renderer.materials) {
										m.mainTextureScale = new Vector2 (1, 1);
								}
						}
				}
		}

		private void hideShowRacingHud ()
		{
				if (racingHud != null) {
						// The inverted active state drives both the HUD and its label, as in
						// HideShowTerrain.
						bool stat = ! racingHud.active;

						racingHud.SetActiveRecursively (stat);
						if (stat) {
								racingHudLabel.text = "Hide Racing Hud";
						} else {
								racingHudLabel.text = "Show Racing Hud";
						}
				}
		}
		
		private void hideShowScoringGui ()
		{
				if (scoringGui != null) {
						bool stat = ! scoringGui.active;
						
						scoringGui.SetActiveRecursively (stat);
						if (stat) {
								scoreLabel.text = "Hide Scoring Menu";
						} else {
								scoreLabel.text = "Show Scoring Menu";
						}
				}
		}
		
		private void hideShowInputGui ()
		{
				if (inputGui != null) {
						bool stat = ! inputGui.active;
						
						inputGui.SetActiveRecursively (stat);
						if (stat) {
								inputLabel.text = "Hide Input Menu";
						} else {
								inputLabel.text = "Show Input Menu";
						}
				}
		}
		
		/// <summary>
		/// Only hides the panel; Update shows it again after five seconds.
		/// </summary>
		private void hideShowPerformanceGui ()
		{
				if (performanceGui != null) {
						performanceGui.SetActiveRecursively (false);
				}
		}
}
