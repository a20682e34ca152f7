/*
 * When a collider enters this trigger, sets the anticipation trait of the vehicle AI two parents
 * up to anticipationLevel, but only while that AI is applying input.
 */
using UnityEngine;
/// <summary>
/// Change anticipation
/// </summary>
public class ChangeAnticipation : MonoBehaviour
{

    public int anticipationLevel = 1;

    void OnTriggerEnter(Collider other)
    {
        GameObject o = other.transform.parent.parent.gameObject;
        AI4EdyVehiclePhysics ai = o.GetComponent<AI4EdyVehiclePhysics>();
        if (ai != null && ai.applyInput)
        {
            ai.proRacingAI.aiParameters.traits.anticipation = anticipationLevel;
        }
    }

}
