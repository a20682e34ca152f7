/*
 * Spawns a powerup at each child of the named spawn-point root, network-instantiated on a server
 * and local when offline; clients spawn none. Each live powerup is tracked by its hash code
 * string, mapped to its position. A collection of a tracked hash updates boost counters and
 * achievements and removes the entry. It then starts a coroutine that spawns a replacement at the
 * same spot after respawnTime seconds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PowerupsManager: MonoBehaviour 
{
	public GameObject powerupPrefabs;
	public float respawnTime = 5.0f;
	public string spawnPointRoot = "coneSpawnPoints";
	
	private Dictionary<string, Vector3> powerups;
	
	void Start () {
		
		if(! Network.isClient) {
									
			GameObject root = GameObject.Find(spawnPointRoot);				
			if(root!=null) { 
				
				powerups = new Dictionary<string, Vector3>();
				
				foreach(Transform t in root.transform) {
					GameObject po = null;
					if(Network.isServer) {
						po = (GameObject) Network.Instantiate(powerupPrefabs, t.position, Quaternion.Euler(0,0,0), 0);						
					} else {
						po = (GameObject) Instantiate(powerupPrefabs, t.position,Quaternion.Euler(0,0,0));
					}
					
					// The key is the hash code as a string, matching the int a collector passes to
					// powerupCollected; Add throws if that key is already present.
					powerups.Add(po.GetHashCode().ToString(), po.transform.position);
					po.transform.parent = transform;
						
				}
			}
			
		}
	}
	
	IEnumerator SpawnCone (Vector3 spawnPosition) {
		yield return new WaitForSeconds(respawnTime);
				
		GameObject po = null;
		if(Network.isServer) {
			po = (GameObject) Network.Instantiate(powerupPrefabs, spawnPosition, Quaternion.Euler(0,0,0), 0);						
		} else {
			po = (GameObject) Instantiate(powerupPrefabs, spawnPosition, Quaternion.Euler(0,0,0));
		}
		
		// The replacement is registered under its own new hash, so the collected object's hash no
		// longer matches anything.
		powerups.Add(po.GetHashCode().ToString(), po.transform.position);
		po.transform.parent = transform;
        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("Spawinig new cone with hashcode: " + po.GetHashCode().ToString());
        }
	}	
	
	[RPC]
	public void powerupCollected(int hashCode)
	{		
		// only process this in server
		if(Network.isClient) return;
		// The dictionary exists only when the spawn root was found, so without it collections are
		// ignored.
		if(powerups == null) return;
		
		Vector3 spawnPosition;
		// An unknown or already removed hash does nothing, so a repeated report of one pickup is
		// not counted twice.
		if(powerups.TryGetValue(hashCode.ToString(), out spawnPosition) ) {		
			
			// check achievements stuff...
			int count = PlayerPrefsWrapper.GetInt("TotalBoostCollected", 0);
			count++;
			PlayerPrefsWrapper.SetInt("TotalBoostCollected", count);
			
			// Both thresholds are checked on every collection past them, e.g. a count of 55 calls
			// A48 and A49 each time; XP is added only when a call returns a positive score.
			if(count >= 10) {
				int score = AchievementsManager.Instance.AchievementCompleted("A48");
				if(score > 0) {	
					int newTotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					newTotalXP += score;
					PlayerPrefsWrapper.SetInt("TotalXP", newTotalXP);
				}
			}
			
			if(count >= 50) {
				int score = AchievementsManager.Instance.AchievementCompleted("A49");
				if(score > 0) {	
					int newTotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					newTotalXP += score;
					PlayerPrefsWrapper.SetInt("TotalXP", newTotalXP);
				}
			}

			PlayerPrefsWrapper.SetInt("BoostCollected", 1);
			
			powerups.Remove(hashCode.ToString());
			
			StartCoroutine(SpawnCone(spawnPosition));
			
			// S4 is saved only if the completed-achievement count exceeds the stored value.
			StatisticsManager.Instance.UpdateStatistic("S4", AchievementsManager.Instance.AchievementCompletedCount() );
					
		} 
	}	
}
