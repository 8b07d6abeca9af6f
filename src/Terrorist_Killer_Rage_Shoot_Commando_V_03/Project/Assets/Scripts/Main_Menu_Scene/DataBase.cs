/*
 * Builds the menu's catalogue of weapon parts, mapping each part enum value to a sprite and a
 * display name. The sprite is loaded from Resources under the enum's own name. init must run
 * before partDictinary is read, and each call replaces the dictionary, so the Add calls never hit
 * duplicate keys. The four _side laser values get no entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataBase : MonoBehaviour {

	public Dictionary<partWeapon, Part> partDictinary;
	/// <summary>
	/// Filled in the inspector, since Cast is serializable and the field is public.
	/// </summary>
	public List<Cast> castList;

	/// <summary>
	/// Unity serializes enum fields such as Cast.part as integers, so reordering these values
	/// changes the meaning of saved data.
	/// </summary>
	public enum partWeapon {
		mod_back,
		mod_stock,
		mod_grip_01,
		mod_grip_02,
		mod_grip_03,
		mod_grip_04,
		mod_laser_01, // 6
		mod_laser_02,
		mod_laser_03,
		mod_laser_04,
		mod_laser_01_side, // 10
		mod_laser_02_side,
		mod_laser_03_side,
		mod_laser_04_side,
		mod_launcher_01,
		mod_scope_01, //15
		mod_scope_02,
		mod_scope_03,
		mod_scope_04,
		mod_suppressor_01,
		mod_suppressor_02, //20
		mod_suppressor_03,
		mod_suppressor_04,
	}

	[Serializable]
	public class Part  {
		
		public Sprite sprite;
		public string name;

		public Part(Sprite sprite, string name) {
			
			this.sprite = sprite;
			this.name = name;
		}
	}

	[Serializable]
	public class Cast {
		
		public partWeapon part;
		/// <summary>
		/// Integer value paired with the part; no method shown here reads it.
		/// </summary>
		public int cast;
	}

	public void init () {

		partDictinary = new Dictionary<partWeapon, Part> ();

		partDictinary.Add (partWeapon.mod_back, new Part (Resources.Load<Sprite>("mod_back"), "BACK"));
		partDictinary.Add (partWeapon.mod_stock, new Part (Resources.Load<Sprite>("mod_stock"), "DEFAULT"));

		partDictinary.Add (partWeapon.mod_grip_01, new Part (Resources.Load<Sprite>("mod_grip_01"), "V-GRIP"));
		partDictinary.Add (partWeapon.mod_grip_02, new Part (Resources.Load<Sprite>("mod_grip_02"), "H-GRIP"));
		partDictinary.Add (partWeapon.mod_grip_03, new Part (Resources.Load<Sprite>("mod_grip_03"), "A-GRIP"));
		partDictinary.Add (partWeapon.mod_grip_04, new Part (Resources.Load<Sprite>("mod_grip_04"), "FL-GRIP"));

		partDictinary.Add (partWeapon.mod_laser_01, new Part (Resources.Load<Sprite>("mod_laser_01"), "CM SYS-03"));
		partDictinary.Add (partWeapon.mod_laser_02, new Part (Resources.Load<Sprite>("mod_laser_02"), "CM SYS-07"));
		partDictinary.Add (partWeapon.mod_laser_03, new Part (Resources.Load<Sprite>("mod_laser_03"), "FL-TAC"));
		partDictinary.Add (partWeapon.mod_laser_04, new Part (Resources.Load<Sprite>("mod_laser_04"), "FL-TAC-M"));

		partDictinary.Add (partWeapon.mod_launcher_01, new Part (Resources.Load<Sprite>("mod_launcher_01"), "TG-LAUNCHER"));

		partDictinary.Add (partWeapon.mod_scope_01, new Part (Resources.Load<Sprite>("mod_scope_01"), "RDS-02"));
		partDictinary.Add (partWeapon.mod_scope_02, new Part (Resources.Load<Sprite>("mod_scope_02"), "DOT-SC"));
		partDictinary.Add (partWeapon.mod_scope_03, new Part (Resources.Load<Sprite>("mod_scope_03"), "AG-SC"));
		partDictinary.Add (partWeapon.mod_scope_04, new Part (Resources.Load<Sprite>("mod_scope_04"), "BALLISTIC-SC"));

		partDictinary.Add (partWeapon.mod_suppressor_01, new Part (Resources.Load<Sprite>("mod_suppressor_01"), "PCB-SUP"));
		partDictinary.Add (partWeapon.mod_suppressor_02, new Part (Resources.Load<Sprite>("mod_suppressor_02"), "SLNC-06G"));
		partDictinary.Add (partWeapon.mod_suppressor_03, new Part (Resources.Load<Sprite>("mod_suppressor_03"), "SQS-6"));
		partDictinary.Add (partWeapon.mod_suppressor_04, new Part (Resources.Load<Sprite>("mod_suppressor_04"), "L-6"));
	}	
}
