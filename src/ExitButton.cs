/*
 * Quits the running application when Quit is invoked.
 */
using UnityEngine;

public class ExitButton : MonoBehaviour {

	public virtual void Quit () {
		Application.Quit ();
	}

}
