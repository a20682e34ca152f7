/*
 * Serializable description of a rival racer: name, image, plate and flag fields, car model,
 * upgrade settings, and speed, acceleration and handling values. The copy constructor copies every
 * field into the new instance.
 */
using UnityEngine;

[System.Serializable]
public class Opponent 
{	
	
	public string name;
	
	//the car model name
	public string model;
	
	public string image;
	
	public string plateCode;
	public string plateNumber;
	public string flag;
	
	/// <summary>
	/// The default -1 matches the value that CustomizeCar.upgrade treats as no fixed item index.
	/// </summary>
	public int upgrade = -1;
	
	public bool isBoss = false;
	
	public bool overrideUpgrade = false;
	
	
	//speed, acceleration and handling values 100-200
	public float speed = 0f;			//>>>>>>>>-up
	public float acceleration = 0f;		//>>>>>>>>-up
	public float handling = 0f;			//<<<<<<<<-down
	
	public float keepAroundPlayerSpeedUp = 1.0f;
	public float keepAroundPlayerSpeedDown = 1.0f;
	
	
	public Opponent()
	{
		
	}
	
	public Opponent(Opponent opp)
	{
		this.name =  opp.name;
		this.model = opp.model;
		this.image = opp.image;
		this.plateCode = opp.plateCode;
		this.plateNumber = opp.plateNumber;
		this.flag = opp.flag;
		this.isBoss = opp.isBoss;
		this.upgrade = opp.upgrade;
		this.overrideUpgrade = opp.overrideUpgrade;
		
		this.speed = opp.speed;
		this.acceleration = opp.acceleration;
		this.handling = opp.handling;
		this.keepAroundPlayerSpeedUp = opp.keepAroundPlayerSpeedUp;
		this.keepAroundPlayerSpeedDown = opp.keepAroundPlayerSpeedDown;
		
	}
}
