/*
 * Declares a contract letting callers obtain a vehicle's ProRacingAI instance.
 */
using Net;
using Net.Lasik.ProRacing;
using UnityEngine;

public interface AIControlledVehicle
{
    ProRacingAI GetAI();
}
