/*
 * Keeps one target GameObject per name alive across scene loads; a later instance whose target
 * name matches a registered one destroys its own target instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {

	public GameObject target;
	private static List<DontDestroyOnLoad> instances = new List<DontDestroyOnLoad> ();

	void Awake () {
		foreach (var instance in instances) {
			if (instance.target.name.Equals (target.name)) {
				Debug.LogWarning ("Destroying duplicate DontDestroyOnLoad with target " + target.name);
				Destroy (target);
				return;
			}
		}

		instances.Add (this);
		DontDestroyOnLoad (target);
	}
}
