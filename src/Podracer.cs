/*
 * Turns the pod model into loose wreckage when Kill is called. It detaches the model from its
 * parent, enables the listed colliders, gives the rigidbodies gravity, and hides the link objects
 * and energy field. Null entries in the arrays are skipped.
 */
using UnityEngine;

public class Podracer : MonoBehaviour
{
	[SerializeField] private Rigidbody[] _rigidbodies;
	[SerializeField] private Collider[] _colliders;
	[SerializeField] private GameObject[] _links;
	[SerializeField] private GameObject _energyField;
	[SerializeField] private Transform _cameraTarget;

	public Transform CameraTarget { get { return _cameraTarget; } }

	public void Kill()
	{
		transform.parent = null;

		foreach (Collider collider in _colliders)
		{
			if (collider != null)
			{
				collider.enabled = true;
			}
		}

		foreach (Rigidbody rigidbody in _rigidbodies)
		{
			if (rigidbody != null)
			{
				rigidbody.useGravity = true;
			}
		}

		foreach (GameObject link in _links)
		{
			if (link != null)
			{
				link.SetActive(false);
			}
		}

		if (_energyField != null)
		{
			_energyField.SetActive(false);
		}
	}
}
