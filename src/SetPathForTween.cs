using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;

/// <summary>
/// Runs a camera flyby past every spawn point that holds a car before the race. Start hides the GUI
/// and shows a skip button, then starts Initialize. After two seconds, Initialize collects the
/// occupied spawners sorted by id and passes the info panel and spawn root to the FSM. It then
/// turns billboards toward this camera and begins GotoNextCar. Each GotoNextCar call gives the FSM
/// the next car and fires NextCar; past the last car it fires StopFlyby. StopFlyByCall restores the
/// GUI, main camera billboards, racing system and bot respawning. In a networked game the flyby is
/// skipped.
/// </summary>
public class SetPathForTween : MonoBehaviour {

    public PlayMakerFSM cameraFlyFsm;
    public GameObject infoPanel;
    public List<OtherCarSpawner> allCarPositions;
    public GameObject skipButton;

    public int carIndex;

    public bool IsFinished = false;

    void Start()
    {
        GameObject.Find("GUI").SendMessage("HideGUI");

        skipButton = GameObject.Find("skipButton");
        if (skipButton)
        {
            skipButton.SetActiveRecursively(true);
        }

        cameraFlyFsm = gameObject.GetGameObjectFsm("FSM");
       


        // Started by name, so it could also be stopped by that name.
        StartCoroutine("Initialize");

        GameObject startFlyPosition = GameObject.Find("startFlyPosition");

        if (startFlyPosition != null)
        {
            transform.position = startFlyPosition.transform.position;
            transform.rotation = startFlyPosition.transform.rotation;
        }
    }

    IEnumerator Initialize()
    {
        // Waits two seconds before the flyby starts.
        yield return new WaitForSeconds(2);

        // check if online...
        if (Network.isClient || Network.isServer)
        {
            StopFlyByCall();
            yield break;
        }

        AI4EdyVehiclePhysics[] ai4Edys = (AI4EdyVehiclePhysics[])FindObjectsOfType(typeof(AI4EdyVehiclePhysics));
        foreach (AI4EdyVehiclePhysics ai in ai4Edys)
        {
            // disable respawn..
            ai.proRacingAI.commonParameters.respawn.respawnOnStuck = false ;
        }

        GameObject spawnPoints = GameObject.Find("spawnPoints");

        if (spawnPoints == null)
        {
            if ((Manager.Instance != null) && (Manager.Instance.Release == false))
            {
                Debug.Log("No Spawn points found.");
            }
        }

        allCarPositions = new List<OtherCarSpawner>();

        foreach (Transform trChild in spawnPoints.transform)
        {
            OtherCarSpawner ocs = trChild.gameObject.GetComponent<OtherCarSpawner>();

            if (ocs.hasCar)
            {
                allCarPositions.Add(ocs);
            }
        }

        // Sorting by id keeps the visiting order fixed, whatever order the spawn children are in.
        allCarPositions.Sort(delegate(OtherCarSpawner ocs1, OtherCarSpawner ocs2)
        {
            return ocs1.id.CompareTo(ocs2.id);
        });

        FsmGameObject iPanel = cameraFlyFsm.FsmVariables.GetFsmGameObject("infoPanel");
        iPanel.Value = infoPanel;

        FsmGameObject rootObject = cameraFlyFsm.FsmVariables.GetFsmGameObject("rootObject");
        rootObject.Value = spawnPoints;

        billboard[] allBillboards = (billboard[])FindObjectsOfType(typeof(billboard));

        foreach (billboard bb in allBillboards)
        {
            bb.SetCamera(gameObject.name);
        }

        GotoNextCar();
    }

    public void GotoNextCar()
    {
        FsmGameObject posObj = cameraFlyFsm.FsmVariables.GetFsmGameObject("Position");
        FsmGameObject lookPosObj = cameraFlyFsm.FsmVariables.GetFsmGameObject("lookPosition");

        if (carIndex < allCarPositions.Count)
        {
            // Each spawner needs a child named CameraPos; the camera moves there and looks at the
            // spawner itself.
            posObj.Value = allCarPositions[carIndex].transform.FindChild("CameraPos").gameObject;
            lookPosObj.Value = allCarPositions[carIndex].gameObject;

            carIndex++;

            cameraFlyFsm.Fsm.Event("NextCar");

            if ((Manager.Instance != null) && (Manager.Instance.Release == false))
            {
                Debug.Log("Next car...");
            }
        }
        else
        {
            cameraFlyFsm.Fsm.Event("StopFlyby");

            if ((Manager.Instance != null) && (Manager.Instance.Release == false))
            {
                Debug.Log("Stop Flyby...");
            }

        }

    }

    public void StopFlyByCall()
    {
        IsFinished = true;
        GameObject.Find("GUI").SendMessage("ShowGUI");

        if (skipButton)
        {
            skipButton.SetActiveRecursively(false);
        }
        // Deactivating the FSM object ends the fly camera. Billboards are then turned back toward
        // the object named MainCamera.
        cameraFlyFsm.gameObject.SetActiveRecursively(false);

        billboard[] allBillboards = (billboard[])FindObjectsOfType(typeof(billboard));

        foreach (billboard bb in allBillboards)
        {
            bb.SetCamera("MainCamera");
        }

        RacingSystem rS = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        rS.enabled = true;

        AI4EdyVehiclePhysics[] ai4Edys = (AI4EdyVehiclePhysics[])FindObjectsOfType(typeof(AI4EdyVehiclePhysics));

		foreach (AI4EdyVehiclePhysics bot in ai4Edys)
		{
			// Only bots this instance controls get respawning back; in multiplayer, remote bots
			// keep it off.
			if ( NetworkLobby.IsMultiplayer() && !bot.networkView.isMine) {
				bot.proRacingAI.commonParameters.respawn.respawnOnStuck = false;
			} else {
				bot.proRacingAI.commonParameters.respawn.respawnOnStuck = true;
			}
			bot.GetGameObject().SendMessage("DisablePlayerInfo", SendMessageOptions.DontRequireReceiver);
		}

    }
    
  
}
