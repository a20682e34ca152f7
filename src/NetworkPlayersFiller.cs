/*
 * Repeatedly rebuilds a list of player rows from the NetworkLobby while this object is enabled.
 * OnEnable starts the DoFill coroutine and OnDisable stops it. DoFill waits until a lobby exists.
 * On each cycle it clears the grid, creates one playerPref row per non-null lobby entry, stacked
 * downward from playerPos, and hooks each row to the draggable camera. It then rebuilds the pages,
 * clears the selection and waits two seconds.
 */
using UnityEngine;
using System.Collections;

public class NetworkPlayersFiller : MonoBehaviour {

    public GameObject playerPref;

    public UIGridPaging paging;

    public UIGridSelected grid;

    public UIDraggableCamera viewCamera;

    public Transform rootForBounds;

    public float cellHeight;
    public Transform playerPos;

    public Vector3 scale = Vector3.one;

	// Use this for initialization
	void Start () {
	
	}
    void OnEnable()
    {
        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("start NetworkPlayersFiller");
        // Started by name so that the StopCoroutine call in OnDisable, which uses the same name,
        // can stop it.
        StartCoroutine("DoFill");
    }

    void OnDisable()
    {
        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("stop NetworkPlayersFiller");
        StopCoroutine("DoFill");
    }

    IEnumerator DoFill()
    {
        grid.Clear();
        NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        // Checks once a second until a NetworkLobby is present in the scene.
        while (lobby == null)
        {
            yield return new WaitForSeconds(1f);
            lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        }

        while (true)
        {
            grid.Clear();

            if (lobby.playerList == null) yield return new WaitForEndOfFrame();
            if (!lobby.serverStarted)
            {
                int recordsCount = 0;
                foreach (var pInfo in lobby.playerList)
                {
                    if (pInfo == null) continue;
                    ++recordsCount;

                    Vector3 pos = playerPos.position;
                    Vector3 scale = playerPref.transform.localScale;
                    // Rows stack downward by cellHeight: with cellHeight 30, the third non-null
                    // entry lands 60 units below playerPos.
                    pos.y -= (recordsCount - 1) * cellHeight;

                    GameObject label = (GameObject)Instantiate(playerPref, pos, Quaternion.identity);
                    MultiplayerPlayerInformation playerInfo = label.GetComponent<MultiplayerPlayerInformation>();
                    playerInfo.Set(pInfo);
                    playerInfo.SendMessage("Fix");
                    label.transform.parent = this.transform;

                    // Setting the parent keeps the world scale, so the prefab's local scale is set
                    // again afterwards.
                    label.transform.localScale = scale;

                    UIDragCamera c = label.GetComponent<UIDragCamera>();
                    if (c)
                    {
                        c.draggableCamera = this.viewCamera;
                        c.draggableCamera.rootForBounds = this.rootForBounds;
                    }
                }


            }
            else
            {
                GuiManager._ShowMessage("server is started", 5, Color.red);
            }

            // Waits a frame so the new rows are in place before the pages are rebuilt.
            yield return new WaitForEndOfFrame();
            paging.SendMessage("BuildPages");
            grid.Selected = null;
            yield return new WaitForSeconds(2f);
        }
    }

}
