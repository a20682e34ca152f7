using UnityEngine;

//a script to do whatever needed by the activeteCommand to do on tha activated object
public class ActivateCommandReceiver : MonoBehaviour
{
	/// <summary>
	/// Empty handler that gives OnActivateCommand a receiver on the target object.
	/// </summary>
	private void OnActivateCommand(bool state)
	{
	}
}
