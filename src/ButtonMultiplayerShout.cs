/*
 * The shout button stays enabled only on the host. Once a connection exists, init sets enabled
 * from Network.isServer. A press waits 1.1 s and then posts a form to the "/shout" path under the
 * stored ServerUrl.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonMultiplayerShout : MonoBehaviour {
	void OnEnable () {
		StartCoroutine( init() );
	}

	IEnumerator init () {
		while (!Network.isServer && !Network.isClient)
			yield return new WaitForSeconds ( 0.1f );
		// A client disables the component here, and an unconnected peer leaves it as it was.
		enabled = Network.isServer;
	}

	void Start () {
	}
	
	void Update () {
	}
	
	void OnPress ( bool isPressed ) {
		if (isPressed)
			StartCoroutine(Shout());
	}
	
	IEnumerator Shout () {
		yield return new WaitForSeconds ( 1.1f );
		enabled = Network.isServer;
        WWWForm form = new WWWForm();
        form.AddField( "name", "User name");
        form.AddField( "level", "The Level");
		string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
        WWW www = new WWW( ServerUrl + "/shout", form);
        yield return www;
        if (www.error == null)
        {
        }
	}
}
