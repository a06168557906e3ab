using UnityEngine;

/// <summary>
/// A point on the racing line. RaceManager numbers the waypoints and links each to the next; racers
/// keep the last one they reached.
/// </summary>
public class Waypoint : MonoBehaviour
{
	[SerializeField] private float _reachRadius;

	public int Index { get; set; }

	/// <summary>
	/// The point a racer that reached this waypoint is heading for.
	/// </summary>
	public Transform Next { get; set; }

	public bool WasReached(Transform racer)
	{
		return Vector3.Distance(racer.position, transform.position) <= _reachRadius;
	}

	public float DistanceToTarget(Transform racer)
	{
		return Vector3.Distance(racer.position, Next.position);
	}
}
