/*
 * Posts the stored player name to the server's shout address at start: once when Once is set,
 * otherwise repeatedly, waiting 15 seconds after each reply.
 */
using System.Collections;
using UnityEngine;

public class Shout : MonoBehaviour
{
	public string Message = null;
	public bool Once = true;
	
	IEnumerator Start()
	{
		Message = PlayerPrefsWrapper.GetString("playerName");
		
		if ( Once )
		{
			WWWForm form = new WWWForm();
			
			form.AddField( "message",Message );
			string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
			WWW www = new WWW( ServerUrl + "/shout", form );
			yield return www;
		} else
		{
			while ( true )
			{
				WWWForm form = new WWWForm();
			
				form.AddField( "message", Message );
				string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
				WWW www = new WWW( ServerUrl + "/shout", form );
			
				yield return www;
				yield return new WaitForSeconds( 15.0f );
			}
		}
	}
}
