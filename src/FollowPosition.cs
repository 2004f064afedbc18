/*
 * Keeps this sprite at its starting offset from a target sprite and copies the target's alpha. It
 * bobs from 0.2 units below at alpha 0 to 0.2 above at alpha 1.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class FollowPosition : MonoBehaviour {

	public SpriteRenderer target;
	private SpriteRenderer _spriteRenderer;
	private Vector3 _offset;

	void Start () {
		_spriteRenderer = GetComponent<SpriteRenderer> ();
		_offset = transform.position - target.transform.position;
		var color = _spriteRenderer.color;
		color.a = 0;
		_spriteRenderer.color = color;
	}


	void Update () {
		transform.position = target.transform.position + _offset + Vector3.up * ((target.color.a - 0.5f) * 0.4f);

		var color = _spriteRenderer.color;
		color.a = target.color.a;
		_spriteRenderer.color = color;
	}
}
