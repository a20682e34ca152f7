/*
 * Holds a public timeBonus value, 5 by default, and has no behaviour of its own.
 */
using UnityEngine;

public class CheckPointInformation : MonoBehaviour
{
    public float timeBonus = 5.0f;

}
