using UnityEngine;
using System;

// BinaryFormatter is gone from this .NET: the object is kept as JSON, after its type name.
public static class PlayerPrefsSerializer {

	public static void Save (string key, object obj) {

		PlayerPrefs.SetString (key, obj.GetType ().FullName + "\n" + JsonUtility.ToJson (obj));
	}

	public static object Load (string key) {

		string[] s = PlayerPrefs.GetString (key).Split (new[] { '\n' }, 2);
		return JsonUtility.FromJson (s [1], Type.GetType (s [0]));
	}
}
