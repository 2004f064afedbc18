/*
 * Passes the given URL string straight to Application.OpenURL.
 */
using UnityEngine;

public class OpenHyperlink : MonoBehaviour {
	public virtual void OpenURL(string url) {
		Application.OpenURL(url);
	}
}
