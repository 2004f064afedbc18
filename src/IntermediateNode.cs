/*
 * Plays a sound on creation, then shows an inactive sign on request and hides it again once the
 * sibling Node has any outgoing entries.
 */
using UnityEngine;

public class IntermediateNode : MonoBehaviour
{
	public GameObject signInactive;

	// Private
	private Node node;

	// Use this for initialization
	void Start ()
	{
		AudioController.GetInstance().PlayOneShot(AudioController.GetInstance().newIntermediateNodeSound);

		signInactive.SetActive(false);

		node = GetComponent<Node>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (signInactive.activeSelf && node.outgoing.Count > 0)
		{
			HideInactive();
		}
	}

	public void ShowInactive()
	{
		// Deleted nodes never show the sign.
		if (node.isDeleted)
		{
			return;
		}

		signInactive.SetActive(true);
	}

	public void HideInactive()
	{
		signInactive.SetActive(false);
	}
}
