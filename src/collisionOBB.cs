using UnityEngine;

/// <summary>
/// Sits beside a trigger box around the player's pod and tells whether another racer overlaps it,
/// and which.
/// </summary>
public class collisionOBB : MonoBehaviour
{
	public bool encollision;

	public Transform you;

	private void OnTriggerEnter(Collider other)
	{
		encollision = true;
		you = other.transform;
	}

	private void OnTriggerStay(Collider other)
	{
		encollision = true;
		you = other.transform;
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.transform != you)
			return;

		encollision = false;
		you = null;
	}
}
