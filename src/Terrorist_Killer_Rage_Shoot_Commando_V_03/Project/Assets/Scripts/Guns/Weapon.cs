/*
 * Holds a weapon's settings with no behaviour of its own: its parts and camouflages with lock
 * flags, ammo, shot time, the start and end poses of magazine, trigger, slider and recoil, and its
 * sounds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Weapon : MonoBehaviour {

	/// <summary>
	/// Serializable so that Unity saves each part entry of partList and shows it in the inspector.
	/// </summary>
	[Serializable]
	public class SetPart {

		public DataBase.partWeapon namePart;
		public bool isLock;
	}

	public List<SetPart> partList;
	public List<bool> lockCamoList;

	public int ammo;
	public float timeShot;
	public ParticleSystem particle;
	public Transform bulletPlaceTrans;

	public Transform magTrans;
	public Vector3 startMagPosition;
	public Vector3 endMagPosition;

	public Transform triggerTrans;
	public Vector3 startTriggerPosition;
	public Vector3 endTriggerPosition;
	public Vector3 startTriggerAngle;
	public Vector3 endTriggerAngle;

	public Transform sliderTrans;
	public Vector3 startSliderPosition;
	public Vector3 endSliderPosition;

	public Vector3 startRecoilPosition;
	public Vector3 endRecoilPosition;
	public Vector3 startRecoilAngle;
	public Vector3 endRecoilAngle;

	public List<AudioSource> shotSndList;
	public List<AudioSource> insertSndList;
	public AudioSource magoutSnd;
	public AudioSource maginSnd;
	public AudioSource reloadSnd;
	public AudioSource sliderSnd;
}
