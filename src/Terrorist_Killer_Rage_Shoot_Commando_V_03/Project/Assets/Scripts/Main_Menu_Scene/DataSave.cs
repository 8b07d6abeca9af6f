/*
 * Serializable save containers for each weapon: a skin index, equipped and locked part names as
 * strings, and locked camo numbers. The constructor stores the given lists by reference.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DataSave{

	public List<DataWeapon> weaponDataList;
}

[Serializable]
public class DataWeapon{

	public int 					skins;
	public List<string> 		equipPart;
	public List<string> 		lockPart;
	public List<int> 			lockCamo;

	public DataWeapon(int skins, List<string> equipPart, List<string> lockPart, List<int> lockCamo){

		this.skins = skins;
		this.equipPart = equipPart;
		this.lockPart = lockPart;
		this.lockCamo = lockCamo;
	}
}
