/*
 * Moves a colored item along one Edge at a time and decides what happens when it arrives.
 * TravelEdge starts motion and Update interpolates between the edge's line endpoints. On arrival
 * the item is handed to a SinkNode through ReceiveItem; at any other node it first absorbs and
 * destroys any item already waiting there, then goes to SendItem. SetValue fetches the sprite
 * itself in case it runs before Start. DeleteIfOnEdge and TweenOutAndDestroy stop motion and
 * shrink the object before destroying it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class ChargeItem : MonoBehaviour {

	public int value;
	public float speed = 1;
	public List<Node> path = new List<Node> ();
	private Edge edge;
	private float edgeProgress;
	private bool isMoving;
	private SpriteRenderer sprite;

	// Use this for initialization
	void Start () {
		sprite = GetComponent<SpriteRenderer> ();
	}

	public void TravelEdge (Edge edge) {
		this.edge = edge;
		edgeProgress = 0;
		isMoving = true;
	}

	// Update is called once per frame
	public void Update () {
		if (!isMoving)
			return;

		var sp = edge.lineRenderer.GetPosition (0);
		var ep = edge.lineRenderer.GetPosition (1);
		// The path is inset 0.25 units from a SourceNode and 0.36 from a SinkNode, so the item
		// stops short of those node sprites.
		Vector3 startPosition = edge.start.GetComponent<SourceNode> () == null ?
			sp : sp + (ep - sp).normalized * 0.25f;
		Vector3 endPosition = edge.end.GetComponent<SinkNode> () == null ?
			ep : ep - (ep - sp).normalized * 0.36f;
		var distance = (startPosition - endPosition).magnitude;

		// Adding speed divided by length makes speed a rate in world units per second: with speed
		// 1 on a 2-unit edge, progress reaches 1 after 2 seconds.
		edgeProgress += speed / distance * Time.deltaTime;

		transform.position = Vector3.Lerp (startPosition, endPosition, edgeProgress);
		if (edgeProgress >= 1) {
			var sinkNode = edge.end.GetComponent<SinkNode> ();
			if (sinkNode != null) {
				sinkNode.ReceiveItem (this);
				isMoving = false;
			} else {
				AudioController.GetInstance ().PlayOneShot (AudioController.GetInstance ().arriveToIntermediateNodeSound);
				if (edge.end.pendingItem != null) {
					// The item adds the waiting item's value when their sum equals the end node's
					// value. It also adds it when the sum is no larger than that value and the
					// waiting item's path does not have this edge's start as its second-to-last
					// entry.
					if ((edge.end.pendingItem.path.LastIndexOf (edge.start) != edge.end.pendingItem.path.Count - 2 && edge.end.value >= value + edge.end.pendingItem.value)
					    || edge.end.value == value + edge.end.pendingItem.value)
						SetValue (value + edge.end.pendingItem.value);
					// The waiting item is destroyed whether or not its value was merged.
					Destroy (edge.end.pendingItem.gameObject);
					edge.end.pendingItem = null;
				}
				isMoving = false;
				edge.end.SendItem (this);
			}
		}

		if (isMoving) {
			Color c1 = Supernode.Settings.GetInstance ().GetColorForValue (edge.start.value);
			// The color blends from the start node's value color toward the end node's value
			// color, or toward uiColor when the edge ends at a sink.
			Color c2 = edge.end.GetComponent<SinkNode> () == null ? Supernode.Settings.GetInstance ().GetColorForValue (edge.end.value) : Supernode.Settings.GetInstance ().uiColor;
			sprite.color = Color.Lerp (c1, c2, edgeProgress);
		}
	}

	public void SetValue (int v) {
		value = v;
		if (sprite == null)
			sprite = GetComponent<SpriteRenderer> ();
		sprite.color = Supernode.Settings.GetInstance ().GetColorForValue (v);
	}

	public void DeleteIfOnEdge (Edge edge) {
		if (this.edge == edge) {
			isMoving = false;
			transform.DOScale (0, 0.3f).OnComplete (() => {
				Destroy (gameObject);
			});
		}
	}

	public void TweenOutAndDestroy () {
		Debug.Log ("Tween out and destroy");
		isMoving = false;
		transform.DOKill (false);
		transform.DOScale (0, 0.3f).SetUpdate (true).OnComplete (() => {
			Destroy (gameObject);
		});
	}

}
