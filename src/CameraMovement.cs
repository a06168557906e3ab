/*
 * Drives a camera rig that follows the player's pod each frame. Start finds the pod if none is
 * assigned, places the main camera at the pod's CameraTarget and records that local pose as the
 * resting offset. LateUpdate then picks one of three modes. It shows a side-on view once the pod
 * is no longer user controlled after lap 1, a lagged chase view in normal driving, and a look-at
 * while the pod collides hard. The background camera copies the main camera's field of view in
 * every frame.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    [SerializeField]
	private PodController _player;

	[SerializeField]
	private Transform _cameraSideViewAnchor;

	[SerializeField]
	private Camera _mainCamera;

	[SerializeField]
	private Camera _backgroundCamera;

	private float _fakeRotation;
	private Vector3 _initialCameraPosition;
	private Quaternion _initialCameraRotation;

    void Start()
    {
        _fakeRotation = transform.eulerAngles.y;
		
		if(_player == null)
			_player = FindObjectOfType<PodController>();
		
		_mainCamera.transform.position = _player.CameraTarget.position;
		_mainCamera.transform.rotation = _player.CameraTarget.rotation;
		
		_initialCameraPosition = _mainCamera.transform.localPosition;
		_initialCameraRotation = _mainCamera.transform.localRotation;
    }

    void LateUpdate()
    {
		// Resets x to zero and y, z to the recorded offset every frame, clearing sideways drift
		// before a mode may override the position.
		_mainCamera.transform.localPosition = new Vector3(0, _initialCameraPosition.y, _initialCameraPosition.z);
		
		if (_player != null)
		{
			// camera following behind pod - looking side-on shortly after finish
			if (!_player.UserControlled && _player.CurrentLap > 1)
			{
				transform.position = _player.transform.position;
				_mainCamera.transform.localPosition = _cameraSideViewAnchor.transform.localPosition;
				_mainCamera.transform.rotation = _cameraSideViewAnchor.transform.rotation;
			}
			else if (!_player.IsCollidingHard)
			{
				// resume camera low-lag, rotation could still be influenced by a side-impact.
				_mainCamera.transform.localRotation = Quaternion.Slerp(_mainCamera.transform.localRotation, _initialCameraRotation, Time.deltaTime * 2);
			
				transform.position = _player.transform.position;
				
				// camera following behind pod with a fair amount of lag
				float velocity = 0;
				_fakeRotation = Mathf.SmoothDamp(_fakeRotation, _player.Yaw, ref velocity, 0.06f);
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, _fakeRotation, transform.eulerAngles.z);
			}
			else // POD is side-impacted, camera looks at the pod
			{
				// The rig position is not updated in this mode, so the camera stays in place and
				// only turns toward the pod.
				_mainCamera.transform.LookAt(_player.transform);
			}
		}
		
		if (_backgroundCamera)
		{
			_backgroundCamera.fieldOfView = _mainCamera.fieldOfView;
		}
		
    }
}
