/*
 * Enums for wrap mode and root motion axis choices.
 */
using UnityEngine;


namespace Mixamo
{
	public enum MixamoWrapMode
	{
		ClampForever		= 0,
		Loop				= 1,
	}
	
	/// <summary>
	/// These are plain codes, not bit flags: XY is 4, while X|Y would equal Y's 3.
	/// </summary>
	public enum RootMotionExtractionType 
	{
		None	= 0,
		Z		= 1,
		X		= 2,
		Y		= 3,
		XY		= 4,
		YZ		= 5,
		XZ		= 6,
		XYZ		= 7,
	}
	
	public enum RootMotionRotExtractionType
	{
		None	= 0,
		X		= 1,
		Y		= 2,
		Z		= 3,
	}	
}
