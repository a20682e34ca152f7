using UnityEngine;

/// <summary>
/// Marks scene objects that testDriveTimeLimit looks up by type.
/// </summary>
public class MachineLearning : MonoBehaviour
{
}
