/*
 * Instantiates the target prefab at the origin unless an object with its name already exists.
 */
using UnityEngine;

public class SingletonFactory : MonoBehaviour
{
	public Transform _Target;

	// Use this for initialization
	void Start()
	{
		if (!GameObject.Find(_Target.name))
		{
			Instantiate(_Target, Vector3.zero, Quaternion.identity);
		}
	}
}
