/*
 * Spawns ring outlines from a LineRenderer prefab, then grows and fades them every frame until
 * they are transparent or past a camera-based bound. A ring launches on each
 * GameEvents.ChargeSpawn while enabled, and StartContinuousPulsing adds one every PulseTimeout
 * seconds until the component is disabled. The prefab's four points are treated as left, bottom,
 * right and top and pushed outward along their own axes. _positionsBuffer is shared scratch space
 * for reading and writing them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Plugins.Core;
using UnityEngine;

public class ExpandingRings : MonoBehaviour {

	public GameObject LineRendererPrefab;
	private List<LineRenderer> _rings;
	private Vector3[] _positionsBuffer;

	public float PulseTimeout = 1.0f;
	public float Speed = 1.0f;
	public float InitialRadius = 0.1f;

	void Update () {
		// Iterating backward keeps RemoveAt from skipping the next ring.
		for (int i = _rings.Count - 1; i >= 0; i--) {
			var ring = _rings [i];
			ring.GetPositions (_positionsBuffer);

			// The bound is three orthographic half-heights, widened by aspect ratio for x: size 5
			// on 1920x1080 gives 15 vertically and about 26.7 horizontally.
			float maxRadius = Camera.main.orthographicSize * 3;
			float maxRadiusX = maxRadius * Screen.width / Screen.height;

			if (ring.startColor.a <= 0 || _positionsBuffer [2].x > maxRadiusX || _positionsBuffer [3].y > maxRadius) {
				_rings.RemoveAt (i);
				DeleteRing (ring);
				continue;
			}

			_positionsBuffer [0].x -= Speed * Time.deltaTime;
			_positionsBuffer [1].y -= Speed * Time.deltaTime;
			_positionsBuffer [2].x += Speed * Time.deltaTime;
			_positionsBuffer [3].y += Speed * Time.deltaTime;
			ring.SetPositions (_positionsBuffer);

			Color c = ring.startColor;
			// Alpha falls 0.1 per second, so an opaque ring fades out within 10 seconds.
			c.a -= 0.1f * Time.deltaTime;
			ring.startColor = ring.endColor = c;
		}
	}

	private void OnEnable () {
		_rings = new List<LineRenderer> ();
		_positionsBuffer = new Vector3[4];
		GameEvents.ChargeSpawn += HandleChargeSpawn;
	}

	private void OnDisable () {
		GameEvents.ChargeSpawn -= HandleChargeSpawn;
	}

	private void HandleChargeSpawn () {
		LaunchNewRing ();
	}

	public virtual void StartContinuousPulsing () {
		StartCoroutine (PulsingRoutine ());
	}

	private IEnumerator PulsingRoutine () {
		WaitForSeconds wait = new WaitForSeconds (PulseTimeout);
		while (this.enabled) {
			LaunchNewRing ();
			yield return wait;
		}
	}

	private void LaunchNewRing () {
		var ring = Instantiate (LineRendererPrefab);
		ring.transform.parent = this.transform;
		ring.transform.localPosition = Vector3.zero;
		ring.transform.localRotation = Quaternion.identity;

		var lineRenderer = ring.GetComponent<LineRenderer> ();
		lineRenderer.GetPositions (_positionsBuffer);

		_positionsBuffer [0].x -= InitialRadius;
		_positionsBuffer [1].y -= InitialRadius;
		_positionsBuffer [2].x += InitialRadius;
		_positionsBuffer [3].y += InitialRadius;
		lineRenderer.SetPositions (_positionsBuffer);

		_rings.Add (lineRenderer);
	}

	private void DeleteRing (LineRenderer ring) {
		Destroy (ring.gameObject);
	}
}
