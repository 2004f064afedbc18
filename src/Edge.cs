/*
 * Connects a start Node to an end Node with a LineRenderer and a connector sprite at each end.
 * FinishEdge places and pops in the connectors and increments the static edgeCount. DeleteEdge
 * reverses this once, subtracting start.value downstream, removing charge items on the edge,
 * detaching from both nodes and retracting the line toward start before destroying itself. A
 * registered game over suppresses the deletion haptic.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class Edge : MonoBehaviour {

	public Node start, end;
	public LineRenderer lineRenderer;
	public GameObject[] connectors;

	[HideInInspector]
	public bool isDeleted;

	private static float ConnectorOffset = 0.2f;
	private bool isGameOver;
	public static int edgeCount;

	// Use this for initialization
	void Start () {
		connectors [0].SetActive (false);
		connectors [1].SetActive (false);
		GameEvents.OnGameOverRegistered += HandleGameOverRegistered;
	}

	void OnDisable () {
		GameEvents.OnGameOverRegistered -= HandleGameOverRegistered;
	}

	public virtual void FinishEdge () {
		edgeCount++;
		float startOffset = 1, endOffset = 1;
		if (start.GetComponent<SourceNode> () != null) {
			startOffset = 1.4f;
		}
		connectors [0].transform.position = start.transform.position + 
			(end.transform.position - start.transform.position).normalized * ConnectorOffset * startOffset;
		connectors [0].SetActive (true);
		Vector3 connectorScale = connectors [0].transform.localScale;
		connectors [0].transform.localScale = Vector3.zero;
		connectors [0].transform.DOScale (connectorScale, 0.2f);

		if (end.GetComponent<SinkNode> () != null) {
			endOffset = 1.9f;
			connectors [1].transform.localScale = 1.05f * Vector3.one;
		}
		connectors [1].transform.position = end.transform.position + 
			(start.transform.position - end.transform.position).normalized * ConnectorOffset * endOffset;
		connectors [1].SetActive (true);
		connectors [1].transform.localScale = Vector3.zero;
		connectors [1].transform.DOScale (connectorScale, 0.2f);
	}
	
	public virtual void DeleteEdge (bool isSinkDeleted = false) {
		// isDeleted makes repeated calls, such as a scene-wide clear after a sink removal, do
		// nothing.
		if (isDeleted)
			return;
		isDeleted = true;

		if (!isSinkDeleted && !isGameOver)
			Utils.Haptic (HapticTypes.MediumImpact);

		edgeCount--;
		if (end == null) {
			Destroy (gameObject);
			return;
		}

		Queue<Node> toChange = new Queue<Node> ();
		toChange.Enqueue (end);

		// Walks breadth-first from the end node through outgoing edges; sinks are not changed and
		// do not pass the walk on. For example, with start.value 3, an end node at 5 becomes 2.
		while (toChange.Count > 0) {
			Node node = toChange.Dequeue ();
			if (node.GetComponent<SinkNode> () == null) {
				node.SetValue (node.value - start.value);
				foreach (var edge in node.outgoing) {
					toChange.Enqueue (edge.end);
				}
			}
		}

		var chargeItems = FindObjectsOfType<ChargeItem> ();
		foreach (var item in chargeItems) {
			item.DeleteIfOnEdge (this);
		}

		connectors [0].transform.DOScale (Vector3.zero, 0.2f).SetUpdate (true);
		connectors [1].transform.DOScale (Vector3.zero, 0.2f).SetUpdate (true);

		start.RemoveOutcoming (this, isSinkDeleted, true);
		end.incoming.Remove (this);

		var tweenEnd = end.transform.position;
		// SetUpdate(true) runs the retraction on unscaled time, so it completes regardless of
		// Time.timeScale.
		DOTween.To (() => tweenEnd, x => tweenEnd = x, start.transform.position, 0.25f).SetUpdate (true).OnUpdate (() => {
			lineRenderer.SetPosition (1, tweenEnd);
		}).OnComplete (() => {
			Destroy (gameObject);
		});
	}

	private void HandleGameOverRegistered (int score) {
		isGameOver = true;
	}

}
