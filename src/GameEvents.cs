/*
 * Holds the game-wide static event delegates plus Dispatch helpers that invoke a delegate only
 * when it has subscribers. Subscribers attach and detach handlers directly, as Edge and
 * ExpandingRings do.
 */
using UnityEngine;

public class GameEvents : MonoBehaviour {

	public delegate void IntDelegate (int value);
	public static IntDelegate OnGameOverRegistered;
	public delegate void NodeDelegate (Node node);
	public delegate void SimpleDelegate ();
	public static IntDelegate OnGameOverCompleted;
	public static IntDelegate OnScoreIncreased;
	public static NodeDelegate OnEdgeAttached;
	public static SimpleDelegate ChargeSpawn;

	public static void Dispatch (IntDelegate toDispatch, int value) {
		if (toDispatch != null) {
			toDispatch (value);
		}
	}

	public static void Dispatch (NodeDelegate toDispatch, Node value) {
		if (toDispatch != null) {
			toDispatch (value);
		}
	}

	public static void Dispatch (SimpleDelegate toDispatch) {
		if (toDispatch != null) {
			toDispatch ();
		}
	}
}
