using System;
using UnityEngine;

[Serializable]
public class XPInfo { // source data, this what we fill in
	public string name = "Rookie";
	public int level;
	public int xp;
}

public class XPInfoData : ScriptableObject { // here data saved
	public XPInfo[] xpInfoList;
	// level start from 1, xp of each level
}
