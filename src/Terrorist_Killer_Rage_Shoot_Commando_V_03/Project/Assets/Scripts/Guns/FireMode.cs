/*
 * Drives a single weapon's firing screen: it picks the weapon chosen in the UI, sets its fire
 * type, then turns button presses into shots, recoil tweens, casing ejection and timed reloads.
 * The shared ammoCurrent, isLight, isLaser and isVibro reactive values link the parts, because
 * Start subscribes UI updates to them while the shot, reload and toggle methods only change them.
 * isReady blocks shooting during a reload, and isCanShot spaces out single shots by
 * weapon.timeShot. StartSet runs shortly after each enable, so on first enable the Start
 * subscriptions exist before it writes those values.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FireMode : MonoBehaviour {
	public Game game;

	/// <summary>
	/// Index into game.weaponList, read from the UI selection in StartSet.
	/// </summary>
	private int weaponNum;
	private weaponType type;
	
	private Weapon weapon;

	[Header("UI")]
	public Button reloadBtn;
	public Button vibroBtn;
	public Button lightBtn;
	public Button laserBtn;
	public Button screenBtn;
	public Text ammoText;
	public Text ammoAllText;

	private bool isPressedScreenBtn;

	[Header("Ресурсы")]
	public List<Sprite> lightSprite;
	public List<Sprite> laserSprite;
	public List<Sprite> vibroSprite;

	public GameObject bulletPrefab;

	[Header("Параметры")]
	public BoolReactiveProperty isLaser; 
	public BoolReactiveProperty isLight;
	public BoolReactiveProperty isVibro; 
	public IntReactiveProperty ammoCurrent;
	public bool isReady = true; 
	public bool isCanShot = true;
	public bool isSilencer;
	public bool isScope;

	/// <summary>
	/// Holds the reload timers so that disabling the component cancels any reload still in
	/// progress.
	/// </summary>
	private CompositeDisposable disposable;
	/// <summary>
	/// Holds the automatic-fire stream; each new press clears the previous one.
	/// </summary>
	private CompositeDisposable disposable2;

	private enum weaponType {
		pistol,
		revolver,
		auto,
		rifle,
		snip,
		gran
	}

	private void OnEnable () {

		disposable = new CompositeDisposable();
		disposable2 = new CompositeDisposable();

		// Deferred so that Game.instance and the UI selection are read after this enable has
		// finished.
		Invoke ("StartSet", 0.015f);
	}

	private void OnDisable () {

		// Only reload timers are cleared; an automatic stream ends at its next tick because
		// isPressedScreenBtn is set to false below.
		disposable.Clear ();

		AudioSource[] array = FindObjectsOfType<AudioSource>();
		foreach (var source in array)
		{
			// Every other audio source in the scene is stopped.
			if (source != game.ui.clickBackSnd)
			{
				source.Stop();
			}
		}

		isPressedScreenBtn = false;
	}

	private void StartSet () {

		game = Game.instance;

		weaponNum = game.ui.chooseItem;
		weapon = game.weaponList [weaponNum];
		ammoAllText.text = "/ " + weapon.ammo.ToString();

		// Index mapping: 0 to 3 gives pistol, 4 gives rifle, 5 to 8 gives auto, 9 gives snip; any
		// other index leaves type as it was.
		if (weaponNum < 4) {
		
			type = weaponType.pistol;
		}

		if (weaponNum < 9 && weaponNum > 4) {

			type = weaponType.auto;
		}

		if (weaponNum == 9) {

			type = weaponType.snip;
		}

		if (weaponNum == 4) {

			type = weaponType.rifle;
		}

		// Hides every weapon's parent, then shows only the chosen one.
		foreach (var item in game.weaponList) {

			item.transform.parent.gameObject.SetActive (false);
		}
			
		weapon.transform.parent.gameObject.SetActive (true);

		if (weapon.magTrans) {
			weapon.magTrans.localPosition = weapon.startMagPosition;
		}

		isReady = true;
		ammoCurrent.Value = weapon.ammo;
		isCanShot = true;
		isPressedScreenBtn = false;
		reloadBtn.interactable = true;
		checkLaser ();
		checkLight ();

		// ReactiveProperty notifies only on a change, so flipping twice fires the subscribers two
		// times and ends on the old value; the sprite and the newly found laser object then match
		// that value.
		isLaser.Value = !isLaser.Value;
		isLaser.Value = !isLaser.Value;

		isLight.Value = !isLight.Value;
		isLight.Value = !isLight.Value;

		// Moves the muzzle particle to the barrel point of the parts now active.
		weapon.particle.transform.position = findBarrel ();
	}

	private void Start () {

		ammoCurrent.Subscribe (i => {
			ammoText.text = i.ToString();

			// Empty or negative ammo starts an automatic reload 0.1 seconds later.
			if (i <= 0) {

				Observable.Timer (TimeSpan.FromSeconds (0.1f)).Subscribe (_ => {
					btnReload ();
				});
			}
		}).AddTo (this);

		isLight.Subscribe (b => {

			lightBtn.image.sprite = lightSprite [b ? 1 : 0];

			if (lightPartObj) {
				lightPartObj.SetActive (b);
			}

		}).AddTo (this);

		isLaser.Subscribe (b => {

			laserBtn.image.sprite = laserSprite [b ? 1 : 0];

			if (laserPartObj) {
				laserPartObj.SetActive (b);
			}

		}).AddTo (this);

		isVibro.Subscribe (b => {
			vibroBtn.image.sprite = vibroSprite [b ? 1 : 0];
			Preferences.vibrationEnabled.Value = b;
		}).AddTo (this);

		// Whenever checkLaser swaps the laser object, every child under the previous object's
		// parent is deactivated. Skip(1) drops the first observed value, so the first pair appears
		// only after two later changes.
		this.ObserveEveryValueChanged (f => f.laserPartObj).Skip (1).Pairwise ().Subscribe (g => {

			if (g.Previous != null) {

				Transform root = g.Previous.transform.parent;

				for (int i = 0; i < root.childCount; i++) {

					root.GetChild (i).gameObject.SetActive (false);
				}
			}
		}).AddTo (this);
	}

	GameObject laserPartObj;

	public void btnDownShot () {

		if (type == weaponType.auto) {

			disposable2.Clear ();
			isPressedScreenBtn = true;

			// StartWith(0) fires one shot at once, then one every timeShot seconds; TakeWhile is
			// tested on each tick, so a release stops fire at the next tick.
			Observable.Interval(TimeSpan.FromSeconds(weapon.timeShot)).StartWith(0).TakeWhile(_ => isPressedScreenBtn).Subscribe(_ => {
				Shot ();
			}).AddTo (disposable2);

		} else {

			// Single-shot types wait until the timer set at the end of Shot has run.
			if (isCanShot) {
				Shot ();
			}
		}
	}

	public void btnUpShot () {

			isPressedScreenBtn = false;
	}


	private bool canInsertBullet(long tick){
		return ammoCurrent.Value < weapon.ammo;
	}

	private void insertBullet(long tick){
		weapon.insertSndList [0].Play ();
		ammoCurrent.Value++;
	}

	private void setReady(long tick){
		isReady = true;
		reloadBtn.interactable = true;
	}

	private void finishReload(long tick){

		if (weapon.reloadSnd) {
			weapon.reloadSnd.Play ();
		}

		ammoCurrent.Value = weapon.ammo;
		isReady = true;
		reloadBtn.interactable = true;
	}

	public void Shot () {

		// No shot while the magazine is empty or a reload is running; Shot does not check
		// isCanShot itself.
		if (ammoCurrent.Value <= 0 || !isReady) {
			return;
		}

		isCanShot = false;

		ammoCurrent.Value--;

		if (Preferences.vibrationEnabled.Value) {
			Vibration.Vibrate(75);
		}

		// Recoil goes out in 0.1 s and back in 0.2 s; the auto branch below uses 0.075 s each way
		// for faster cycling.
		if (type == weaponType.pistol || type == weaponType.snip || type == weaponType.rifle || type == weaponType.revolver || type == weaponType.gran) {

			weapon.transform.parent.transform.DOLocalMove (weapon.endRecoilPosition, 0.1f).OnComplete (() => {

				weapon.transform.parent.transform.DOLocalMove (weapon.startRecoilPosition, 0.2f);
			});

			weapon.transform.parent.transform.DOLocalRotate (weapon.endRecoilAngle, 0.1f).OnComplete (() => {

				weapon.transform.parent.transform.DOLocalRotate (weapon.startRecoilAngle, 0.2f);
			});

			weapon.triggerTrans.DOLocalMove (weapon.endTriggerPosition, 0.15f).OnComplete (() => {
				weapon.triggerTrans.DOLocalMove (weapon.startTriggerPosition, 0.15f);
			});

			weapon.triggerTrans.DOLocalRotate (weapon.endTriggerAngle, 0.15f).OnComplete (() => {
				weapon.triggerTrans.DOLocalRotate (weapon.startTriggerAngle, 0.15f);
			});

			weapon.sliderTrans.DOLocalMove (weapon.endSliderPosition, 0.075f).OnComplete (() => {
				weapon.sliderTrans.DOLocalMove (weapon.startSliderPosition, 0.075f);
			});
		}

		if (type == weaponType.auto) {
			
			weapon.transform.parent.transform.DOLocalMove (weapon.endRecoilPosition, 0.075f).OnComplete (() => {

				weapon.transform.parent.transform.DOLocalMove (weapon.startRecoilPosition, 0.075f);
			});

			weapon.transform.parent.transform.DOLocalRotate (weapon.endRecoilAngle, 0.075f).OnComplete (() => {

				weapon.transform.parent.transform.DOLocalRotate (weapon.startRecoilAngle, 0.075f);
			});
			
			weapon.triggerTrans.DOLocalMove (weapon.endTriggerPosition, 0.15f).OnComplete (() => {

				weapon.triggerTrans.DOLocalMove (weapon.startTriggerPosition, 0.15f);
			});

			weapon.triggerTrans.DOLocalRotate (weapon.endTriggerAngle, 0.15f).OnComplete (() => {

				weapon.triggerTrans.DOLocalRotate (weapon.startTriggerAngle, 0.15f);
			});

			weapon.sliderTrans.DOLocalMove (weapon.endSliderPosition, 0.05f).OnComplete (() => {

				weapon.sliderTrans.DOLocalMove (weapon.startSliderPosition, 0.05f);
			});
		}

		if (type != weaponType.revolver) {
			bulletUp (weapon.bulletPlaceTrans);
		}
		
		weapon.particle.Stop();
		weapon.particle.Play();

		if (weaponNum <= 20 && !isSilencer) {
			// Range with int arguments excludes the maximum, so only sounds 0 and 1 are picked.
			weapon.shotSndList [UnityEngine.Random.Range (0, 2)].Play ();
		}
			
		// Re-enables single shots after timeShot; this timer is not in a disposable, so disabling
		// the component does not cancel it.
		Observable.Timer (TimeSpan.FromSeconds (weapon.timeShot)).Subscribe (_ => {
			isCanShot = true;
		});
	}

	/// <summary>
	/// Reload timeline: magazine out now, ammo refilled and magazine returned at 0.4 s, magazine-in
	/// sound and slider at 0.8 s, ready again at 1.3 s.
	/// </summary>
	public void btnReload () {
		
		game.ui.clickSnd.Play ();

		reloadBtn.interactable = false;
		isReady = false;

		weapon.magoutSnd.Play ();

		if (weapon.magTrans) {
			weapon.magTrans.DOLocalMove (weapon.endMagPosition, 0.2f);
		}

		if (type == weaponType.pistol) {
			weapon.sliderTrans.DOLocalMove (weapon.endSliderPosition, 0.2f);	
		}

		if (type == weaponType.revolver) {

			// A revolver ejects one casing for every round of capacity.
			for (int i = 0; i < weapon.ammo; i++) {
				bulletUp (weapon.bulletPlaceTrans);
			}
		}

		Observable.Timer (TimeSpan.FromSeconds (0.4f)).Subscribe (_ => {

			// Ammo is full before isReady returns, so the empty-ammo reload check does not fire
			// again.
			ammoCurrent.Value = weapon.ammo;
			weapon.magTrans.DOLocalMove (weapon.startMagPosition, 0.4f).SetEase(Ease.Linear);

		}).AddTo(disposable);

		Observable.Timer (TimeSpan.FromSeconds (0.8f)).Subscribe (_ => {

			if (weapon.maginSnd) {
				weapon.maginSnd.Play ();
			}

			if (type == weaponType.pistol) {

				weapon.sliderTrans.DOLocalMove (weapon.startSliderPosition, 0.2f);

			} else {

				weapon.sliderTrans.DOLocalMove (weapon.endSliderPosition, 0.25f).OnComplete (() => {

					weapon.sliderTrans.DOLocalMove (weapon.startSliderPosition, 0.25f);
				});
			}

		}).AddTo(disposable);

		Observable.Timer(TimeSpan.FromSeconds(1.3f)).Subscribe(_ => {
			
			if (weapon.sliderSnd) {
				weapon.sliderSnd.Play ();
			}
				
			isReady = true;
			reloadBtn.interactable = true;
			
		}).AddTo(disposable);
		
	}

	public void btnLight () {

		game.ui.clickSnd.Play ();
		isLight.Value = !isLight.Value;
	}

	public void btnLaser () {

		game.ui.clickLaserSnd.Play ();
		isLaser.Value = !isLaser.Value;
	}

	public void btnVibro () {

		game.ui.clickSnd.Play ();
		isVibro.Value = !isVibro.Value;
	}

	GameObject lightPartObj;

	/// <summary>
	/// Spawns a casing at trans and enables its child for the current type. It then pushes the
	/// casing with a random impulse and spin, and destroys it after 2.5 s. The default push is
	/// backward along up and right; a pistol instead throws up with 40 to 50 units.
	/// </summary>
	public void bulletUp (Transform trans) {

		GameObject obj = Instantiate (bulletPrefab);

		obj.transform.localScale = Vector3.one;
		obj.transform.position = trans.position;
		obj.transform.rotation = trans.rotation;

		Rigidbody rb = obj.GetComponent<Rigidbody> ();

		Transform typeBullet = null;

		if (type == weaponType.pistol || type == weaponType.revolver) {
			typeBullet = obj.transform.Find("h");
		}

		if (type == weaponType.auto || type == weaponType.snip) {
			typeBullet = obj.transform.Find("r");
		}

		if (type == weaponType.rifle) {
			typeBullet = obj.transform.Find("s");
		}

		if (typeBullet) {
			typeBullet.gameObject.SetActive (true);
		}

		Vector3 force = obj.transform.up * UnityEngine.Random.Range (-10f, -5f) + obj.transform.right * UnityEngine.Random.Range (-10f, -5f) + obj.transform.forward * UnityEngine.Random.Range (-3f, 0f);

		if (type == weaponType.pistol) {
			force = obj.transform.up * UnityEngine.Random.Range (40f, 50f) + obj.transform.right * UnityEngine.Random.Range (-5f, 5f) + obj.transform.forward * UnityEngine.Random.Range (-5f, 0f);
		}

		if (type == weaponType.revolver) {
			force = obj.transform.up * UnityEngine.Random.Range (-5f, -0f) + obj.transform.right * UnityEngine.Random.Range (-10f, -5f) + obj.transform.forward * UnityEngine.Random.Range (-5f, 0f);
		}

		Vector3 torque = Vector3.up * UnityEngine.Random.Range(-5f,5f) + Vector3.back * UnityEngine.Random.Range(-5f,5f) + Vector3.right * UnityEngine.Random.Range(-5f,5f);

		rb.AddForce (force, ForceMode.Impulse);
		rb.AddTorque (torque, ForceMode.Impulse);

		Destroy (obj, 2.5f);
	}

	public void checkLaser () {

		for (int i = 1; i < 3; i++) {

			// Looks up a "MOD" object under the weapon; when it is active, the laser button is
			// shown and its "laser" child is stored.
			GameObject modObj = game.buildMode.VFindGameObject(weapon.transform, "MOD");

			if (modObj && modObj.activeSelf) {
				
				laserBtn.gameObject.SetActive (true);
				Transform laser = modObj.transform.Find ("laser");

				if (laser) {
					laserPartObj = laser.gameObject;
				}

				return;
			}
		}

		laserPartObj = null;
		laserBtn.gameObject.SetActive (false);
	}

	public void checkLight () {

		for (int i = 3; i < 5; i++) {

			// Same lookup as checkLaser, for the "light" child and the light button.
			GameObject modObj = game.buildMode.VFindGameObject(weapon.transform, "MOD");

			if (modObj && modObj.activeSelf) {

				lightBtn.gameObject.SetActive (true);
				Transform light = modObj.transform.Find ("light");

				if (light) {
					lightPartObj = light.gameObject;
				}

				return;
			}
		}

		lightPartObj = null;
		lightBtn.gameObject.SetActive (false);
	}

	/// <summary>
	/// Returns the first active "explosionPoint" found under a direct child, then an active
	/// "explDefault", and otherwise Vector3.zero.
	/// </summary>
	public Vector3 findBarrel () {

		for (int i = 0; i < weapon.transform.childCount; i++) {

			Transform explosionPoint = weapon.transform.GetChild(i).Find ("explosionPoint");

			if (explosionPoint && explosionPoint.gameObject.activeInHierarchy) {
				return explosionPoint.position;
			}
		}

		Transform explDefault = weapon.transform.Find ("explDefault");

		if (explDefault && explDefault.gameObject.activeInHierarchy) {
			
			return explDefault.position;
		}

		return Vector3.zero;
	}
}
