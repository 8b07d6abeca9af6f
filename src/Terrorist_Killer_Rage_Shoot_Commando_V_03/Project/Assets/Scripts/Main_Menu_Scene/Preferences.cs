/*
 * Reads a stored string preference, empty when unset, and shares a vibration flag.
 */
using UnityEngine;
using UniRx;

public class Preferences : MonoBehaviour {

	public static BoolReactiveProperty vibrationEnabled = new BoolReactiveProperty ();

	public string getPreferences (string key) {

		return PlayerPrefs.GetString (key, "");
	}
}
