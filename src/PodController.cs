/*
 * Drives the player's pod every frame. Update turns steering input into a smoothed yaw and roll,
 * ramps speed toward _maxSpeed, and moves the CharacterController. OnControllerColliderHit and the
 * trigger callbacks feed collision, lap and death-zone state into Update through shared fields. A
 * wall contact either grazes the pod along the wall or, above a third of max speed, starts a
 * hard-collision bounce that Update plays out until the bounce movement dies away. Laps count only
 * after the halfway trigger has been passed, and events tell listeners about death-zone entry and
 * exit, race completion and crashes. Awake picks the pod model before Start reads the starting yaw
 * and finds the RaceManager and input.
 */
using UnityEngine;

public class PodController : MonoBehaviour
{
	/// <summary>
	/// Steering magnitude past which the steer target jumps to ±2; input below it counts as no
	/// steering.
	/// </summary>
	private const float YawEpsilon = 0.05f;
	/// <summary>
	/// Also serves as the roll dead zone and as the slope-correction cutoff for
	/// _collisionRotation.x; times five, it is the steer value forced during a wall graze.
	/// </summary>
	private const float RollEpsilon = 0.1f;
	private const float SpeedEpsilon = 0.1f;

	[SerializeField] private float _acceleration;
	[SerializeField] private float _maxSpeed;
	[SerializeField] private float _steerSmoothTime;
	[SerializeField] private float _steerAcceleration;
	[SerializeField] private float _steerMaxRoll;
	[SerializeField] private collisionOBB _orientedBoundingBox;

	[SerializeField] private CharacterController _controller;
	[SerializeField] private AudioSource _audioSource;
	[SerializeField] private Transform _podContainer;
	[SerializeField] private LayerMask _ignoreCollision;
	[SerializeField] private LayerMask _collisionLayerMask;
	[SerializeField] private LayerMask _deathZone;
	[SerializeField] private GameObject _explosion;

	private bool _userControlled;
	private bool _isColliding;
	private bool _isCollidingHard;
	/// <summary>
	/// Set by the halfway trigger and cleared when the lap trigger counts a lap, so each lap needs
	/// a pass through halfway first.
	/// </summary>
	private bool _isNextLapValid;
	/// <summary>
	/// Stops a second enter event while the pod is already inside a death zone.
	/// </summary>
	private bool _isInDeathZone;
	private bool _didCrash;
	/// <summary>
	/// _yaw is the facing written to the transform; _smoothedYaw trails it and sets the travel
	/// direction, so the pod slides through turns.
	/// </summary>
	private float _yaw;
	private float _smoothedYaw;
	private float _roll;
	private float _speed;
	private float _steerValue;
	/// <summary>
	/// Starts at 1; the race counts as complete once it exceeds RaceManager.TotalLaps.
	/// </summary>
	private int _currentLap = 1;
	private Vector3 _collisionPoint;
	private Vector3 _collisionDirection;
	/// <summary>
	/// Holds three separate values: x eases back toward zero, y is the bounce side (1 right, −1
	/// left) that spins the yaw during a hard collision, and z is the tilt put on the pod
	/// container's x angle while colliding hard.
	/// </summary>
	private Vector3 _collisionRotation;
	/// <summary>
	/// Per-frame bounce velocity during a hard collision; it decays each frame and ends the
	/// collision when its squared length drops below 0.0001.
	/// </summary>
	private Vector3 _collisionMovement;
	private Transform _cameraTarget;
	private Waypoint _currentWaypoint;
	private Podracer _podracer;
	private BaseGameInput _input;
	private RaceManager _raceManager;
	/// <summary>
	/// Pending exit check started by OnTriggerExit; OnTriggerStay cancels it if the pod is still
	/// inside a death zone.
	/// </summary>
	private RuntimeUtils.Run _deathZoneExitCoroutine;

	/// <summary>
	/// Private backing delegates, so only this class can raise these events; the public events
	/// below only add and remove handlers.
	/// </summary>
	private event System.Action _onEnteredDeathZone;
	private event System.Action _onExitedDeathZone;
	private event System.Action _onCompletedRace;
	private event System.Action _onCrashed;

	public event System.Action OnEnteredDeathZone
	{
		add { _onEnteredDeathZone += value; }
		remove { _onEnteredDeathZone -= value; }
	}

	public event System.Action OnExitedDeathZone
	{
		add { _onExitedDeathZone += value; }
		remove { _onExitedDeathZone -= value; }
	}

	public event System.Action OnCompletedRace
	{
		add { _onCompletedRace += value; }
		remove { _onCompletedRace -= value; }
	}

	public event System.Action OnCrashed
	{
		add { _onCrashed += value; }
		remove { _onCrashed -= value; }
	}

	public float Yaw { get { return _yaw; } }
	public bool UserControlled { get { return _userControlled; } set { _userControlled = value; } }
	public bool IsCollidingHard { get { return _isCollidingHard; } }
	public bool DidCrash { get { return _didCrash; } }
	public float MaxSpeed { get { return _maxSpeed; } }
	public float CurrentLap { get { return _currentLap; } }
	public Waypoint CurrentWaypoint { get { return _currentWaypoint; } }
	public Transform CameraTarget { get { return _cameraTarget; } }

	private void Awake()
	{
		SetupVehicle();
	}

	private void Start()
	{
		_yaw = transform.eulerAngles.y;

		_raceManager = FindObjectOfType<RaceManager>();
		_input = InputManager.Instance.CurrentGameInput;
	}

	/// <summary>
	/// Checks run in priority order: instant death, then death zone, then lap, then halfway, and
	/// each match returns so one trigger does only one thing.
	/// </summary>
	private void OnTriggerEnter(Collider otherCollider)
	{
		// Turns the layer number into a one-bit mask for testing against LayerMask values, e.g.
		// layer 9 gives 512.
		int layerMask = 1 << otherCollider.gameObject.layer;
		if ((layerMask & _raceManager.InstantDeathTriggerLayerMask) != 0) {
			CrashController();
			return;
		}

		if ((layerMask & _deathZone.value) != 0) {
			if (!_isInDeathZone && _onEnteredDeathZone != null) {
				_onEnteredDeathZone();
			}
			_isInDeathZone = true;
			return;
		}
		
		// With TotalLaps 3 the lap goes 1→2→3→4, and at 4 control is removed, so Update lets the
		// speed coast down to zero.
		if (_isNextLapValid && otherCollider == _raceManager.LapTrigger) {
			_currentLap++;
			_isNextLapValid = false;

			if (_currentLap > _raceManager.TotalLaps) {
				_userControlled = false;
				if (_onCompletedRace != null) {
					_onCompletedRace();
				}
			}
			return;
		}
		
		if (otherCollider == _raceManager.HalfwayPointTrigger) {
			_isNextLapValid = true;
		}
	}
	
	/// <summary>
	/// Staying in any death-zone trigger cancels a pending exit check, so leaving one overlapping
	/// zone collider while inside another raises no exit.
	/// </summary>
	private void OnTriggerStay(Collider otherCollider)
	{
		int layerMask = 1 << otherCollider.gameObject.layer;
		if ((layerMask & _deathZone.value) == 0)
			return;

		if (_deathZoneExitCoroutine == null)
			return;

		_deathZoneExitCoroutine.Stop();
		_deathZoneExitCoroutine = null;
	}

	/// <summary>
	/// Exit is not reported at once: CheckExitedDeathZone waits four fixed updates first, and any
	/// earlier pending check is stopped and replaced.
	/// </summary>
	private void OnTriggerExit(Collider otherCollider)
	{
		int layerMask = 1 << otherCollider.gameObject.layer;
		if ((layerMask & _deathZone.value) == 0)
			return;

		if (_deathZoneExitCoroutine != null)
			_deathZoneExitCoroutine.Stop();

		_deathZoneExitCoroutine = RuntimeUtils.Run.Coroutine(CheckExitedDeathZone());
	}

	/// <summary>
	/// Hits moving mostly downward (move direction y below −0.5) or on ignored layers are not wall
	/// contacts. Other hits store the point and the normal scaled to 0.25 for Update, which handles
	/// the contact once and clears _isColliding.
	/// </summary>
	public void OnControllerColliderHit(ControllerColliderHit hit)
	{
		int layerMask = 1 << hit.gameObject.layer;
		_normalHit = new Vector3(1f,1f,1f);
		if (hit.moveDirection.y < -0.5 || (layerMask & _ignoreCollision.value) != 0)
		{
			_normalHit = hit.normal;			
			return;
		}

		_isColliding = true;
		_collisionPoint = hit.point;
		_collisionDirection = hit.normal * 0.25f;
	}
	
	private Vector3 _normalHit;
	private void Update()
	{
		if (_controller == null) {
			return;
		}

		if (_userControlled)
		{
			// The acceleration factor min(2·(1−ratio), 1) stays full up to half speed, then falls
			// linearly to zero at max; at 75% of max it is 0.5.
			float speedRatio = _speed / _maxSpeed;
			_speed += _acceleration * Time.deltaTime * Mathf.Min(2f * (1f - speedRatio), 1f);

			// Braking applies only when |steer| exceeds 0.7, so hard steering (target ±2) brakes
			// by up to 0.5. It eases speed toward a quarter of max with smooth time 1 − braking/2,
			// which lies between 0.75 and 1.
			float braking = Mathf.Clamp(Mathf.Abs(_steerValue) - 0.7f, 0, 0.5f);
			if (braking > 0.01f && _speed > _maxSpeed * 0.25f)
			{
				_speed = SmoothLerp(_speed, _maxSpeed * 0.25f, 1 - (braking * 0.5f));
			}
		}
		else if (_raceManager.RaceStarted)
		{
			// Once control is removed during a race, such as after finishing, speed decays toward
			// zero; before the start nothing changes it.
			_speed = SmoothLerp(_speed, 0f, 0.1f);
		}

		if (_userControlled) {
			// Steering acts like a switch: any input past the dead zone targets ±2 steer and ±1
			// roll whatever its size, and smoothing gives the gradual feel.
			var targetSteerValue = Mathf.Abs(_input.Steering) > YawEpsilon? Mathf.Sign(_input.Steering) * 2f : 0;
			_steerValue = SmoothLerp(_steerValue, targetSteerValue, _steerSmoothTime);
			
			var targetRoll = Mathf.Abs(_input.Steering) > RollEpsilon? Mathf.Sign(_input.Steering) * 1f : 0;
			_roll = SmoothLerp(_roll, targetRoll, _steerSmoothTime);
		} else {
			_steerValue = SmoothLerp(_steerValue, 0, _steerSmoothTime);
			_roll = SmoothLerp(_roll, 0, _steerSmoothTime);
		}

		if (!_raceManager.RaceStarted)
		{
			_audioSource.pitch = 0.3f;
		}
		else if(_userControlled)
		{
			// Pitch is the speed ratio plus 0.2·|steer| plus 0.3; at full speed with steer 2 that
			// gives 1.7.
			_audioSource.pitch = _speed / _maxSpeed + System.Math.Abs(_steerValue * 0.2f) + 0.3f;
		}

		// rotation
		if(!_isCollidingHard)
			_yaw += _steerValue * Time.deltaTime * _steerAcceleration;
		else
		{
			// During a hard collision the yaw spins against the bounce side in proportion to the
			// controller's actual velocity.
			_yaw -= _collisionRotation.y * _controller.velocity.magnitude * Time.deltaTime * 5f;
			// Since y is ±1, the tilt works out to −0.009 times the squared speed.
			_collisionRotation.z = -0.009f * _collisionRotation.y * _collisionRotation.y * _controller.velocity.sqrMagnitude;
		}
		
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, _yaw, transform.eulerAngles.z);
		// _smoothedYaw closes the gap to _yaw at min(maxSpeed/(0.15·speed), 40) per second; with
		// maxSpeed 100 and speed 100 that is about 6.67, so faster pods drift wider. At speed 0
		// the division gives infinity and the cap of 40 applies.
		_smoothedYaw -= (_smoothedYaw - _yaw) * Mathf.Min(_maxSpeed / (_speed * 0.15f), 40) * Time.deltaTime;

		if (!_isCollidingHard)
			_podContainer.localEulerAngles = new Vector3(0, _podContainer.localEulerAngles.y, -_roll * _steerMaxRoll);
		else
			_podContainer.localEulerAngles = new Vector3(_collisionRotation.z, _podContainer.localEulerAngles.y, -Mathf.Clamp(_steerValue * 30, -45, 45));
		
		// movement
		float finalSpeed = (1f - _input.Braking) * _speed;
		// Travel follows _smoothedYaw, not _yaw, and the speed is cut by the input's Braking
		// share, e.g. Braking 0.5 halves it.
		Vector3 forward = new Vector3(Mathf.Sin(_smoothedYaw * Mathf.Deg2Rad), 0, Mathf.Cos(_smoothedYaw * Mathf.Deg2Rad));
		Vector3 move = forward * finalSpeed;
		
		if (!_isCollidingHard)
			_controller.Move((move + Physics.gravity) * Time.deltaTime);
		else
		{
			_controller.Move((_collisionMovement - Physics.gravity) * Time.deltaTime);
			// Once the bounce shrinks below 0.01 in length, both yaws resync to the real heading,
			// the x tilt is cleared, and speed restarts at a third of max.
			_collisionMovement = SmoothLerp(_collisionMovement, Vector3.zero, 0.1f);
			if (_collisionMovement.sqrMagnitude < 0.0001f)
			{
				_smoothedYaw = _yaw = transform.eulerAngles.y;
				_isCollidingHard = false;
				transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
				_speed = _maxSpeed / 3f;
			}
		}
		
		// Pod crash detection
		Ray ray = new Ray(transform.position, transform.TransformDirection(Vector3.forward));
		RaycastHit hit;
		// A ray 2 units along the pod's forward axis against _collisionLayerMask; any non-trigger
		// hit crashes the pod and ends this frame's update.
		if (Physics.Raycast(ray, out hit, 2, _collisionLayerMask))
		if(!hit.collider.isTrigger)
		{
			CrashController();
			return;
		}
		
		// Slope Correction
		if (Mathf.Abs(_collisionRotation.x) > RollEpsilon)
		{
			// Eases the x value toward zero while it is above 0.1.
			_collisionRotation.x = SmoothLerp(_collisionRotation.x, 0, 0.06f);
		}

		if (_isColliding && !_isCollidingHard)
		{
			// The stored normal points away from the wall, so the smaller of the two angles marks
			// the wall side. A minimum under 45° means a side-on graze, and a larger one means a
			// more head-on hit.
			var leftAngle = Vector3.Angle(_collisionDirection, transform.TransformDirection(Vector3.left));
			var rightAngle = Vector3.Angle(_collisionDirection, transform.TransformDirection(Vector3.right));
			var wallAngle = Mathf.Min(leftAngle,rightAngle);
			
			if (Mathf.Abs(wallAngle) < 45)
			{
				// Turns toward the side the normal points to. For example, a 30° angle at half of
				// max speed turns 225° per second, scaled by the frame time.
				float rot = wallAngle * (_speed / _maxSpeed) * Time.deltaTime * 15f;
				_yaw += (leftAngle < rightAngle)?
					- rot : rot;
				
				// Speed drops by a rate of (wallAngle/180)·20 per second, e.g. about 3.3 per
				// second at 30°.
				_speed -= _speed * (wallAngle / 180f) * Time.deltaTime * 20f;
				_steerValue = -RollEpsilon * 5;
				InputManager.Instance.CurrentGameInput.Steering = 0;

				if (Mathf.Abs(_collisionRotation.z) < 0.005f)
				{
					// The tilt is set only once per contact, when it is near zero, to
					// ±wallAngle/180.
					_collisionRotation.z = ((leftAngle < rightAngle)? - wallAngle : wallAngle) / 180;
				}
			}
			else if (_speed > _maxSpeed / 3f)
			{
				// Diagonal probes start one unit to each side of the pod, pointing forward and
				// outward.
				Vector3 rightDirection = transform.TransformDirection(Vector3.right + Vector3.forward);
				RaycastHit rightHit;
				if (!Physics.Raycast(transform.position + transform.TransformDirection(Vector3.right), rightDirection, out rightHit, 10f))
					rightHit.distance = 10f;
				Vector3 leftDirection = transform.TransformDirection(Vector3.left + Vector3.forward);
				RaycastHit leftHit;
				if (!Physics.Raycast(transform.position + transform.TransformDirection(Vector3.left), leftDirection, out leftHit, 10f))
					leftHit.distance = 10f;
				// The bounce goes toward the side with more free space, measured by two diagonal
				// rays 10 units long. A ray that hits nothing counts as the full 10 units free.
				if (rightHit.distance > leftHit.distance)
				{
					// The bounce combines the free diagonal with four times the scaled normal,
					// scaled by speed·0.0005/12; y records the side for the spin in later frames.
					_collisionMovement = (rightDirection + _collisionDirection * 4f) * (_speed * 0.0005f / 12f);
					_collisionRotation.y = 1;
				}
				else
				{
					_collisionMovement = (leftDirection + _collisionDirection * 4f) * (_speed * 0.0005f / 12f);
					_collisionRotation.y = -1;
				}

				_isCollidingHard = true;
				// x = clamp(20 / |r/12 − l/12|, 0, 15): distances 10 and 4 give 40, clamped to 15.
				// Equal distances divide by zero, and the infinite result also clamps to 15.
				_collisionRotation.x = Mathf.Clamp((1f / Mathf.Abs(rightHit.distance / 12f - leftHit.distance / 12f)) * 20f, 0, 15f);
			}
			else
			{
				// A head-on hit below a third of max speed just stops the pod.
				_speed = 0f;
			}
			
			// Resyncing _smoothedYaw makes travel follow the graze turn at once, and clearing the
			// flag ensures each hit is handled once.
			_smoothedYaw = _yaw;
			_isColliding = false;
		}

		// Compares points one unit right, left and forward of the pod by their distance to you's
		// position. When a side point is nearer than both the other side and the front, the pod
		// shifts away from that side by one unit per second and yaws 20° per second the same way.
		if(_orientedBoundingBox.encollision && _orientedBoundingBox.you != null)
		{
			if (Vector3.Distance(transform.position + transform.TransformDirection(Vector3.right), _orientedBoundingBox.you.position) <
			    Vector3.Distance(transform.position + transform.TransformDirection(Vector3.left), _orientedBoundingBox.you.position))
			{
				if (Vector3.Distance(transform.position + transform.TransformDirection(Vector3.right), _orientedBoundingBox.you.position) <
				    Vector3.Distance(transform.position + transform.TransformDirection(Vector3.forward), _orientedBoundingBox.you.position))
				{
					transform.Translate(Vector3.left * Time.deltaTime);
					_yaw -= 20 * Time.deltaTime;
				}
			}
			else
			{
				if (Vector3.Distance(transform.position + transform.TransformDirection(Vector3.left), _orientedBoundingBox.you.position) <
				    Vector3.Distance(transform.position + transform.TransformDirection(Vector3.forward), _orientedBoundingBox.you.position))
				{
					transform.Translate(Vector3.right * Time.deltaTime);
					_yaw += 20 * Time.deltaTime;
				}
			}
		
			_smoothedYaw = _yaw;
		}
		
		UpdateCurrentWaypoint();
	}

	/// <summary>
	/// Called by CrashController and by RaceManager's death-zone countdown. Destroying the
	/// CharacterController makes every later Update return early, and Kill lets the model fall
	/// apart.
	/// </summary>
	public void Explode()
	{
		if (_explosion != null)
		{
			_explosion.SetActive(true);
		}
		Destroy(_controller);

		if (_podracer != null)
		{
			_podracer.Kill();
		}
	}

	/// <summary>
	/// Picks the vehicle by its stored PlayerPrefs index. A child named like the prefab is
	/// reactivated and other active children are hidden; with no match, the prefab is spawned under
	/// the container at scale 0.008. If the Resources asset is missing, the container stays as it
	/// is.
	/// </summary>
	private void SetupVehicle()
	{
		VehicleSelectData vehicleSelectData = Resources.Load<VehicleSelectData>("Vehicles");
		if (vehicleSelectData == null)
		{
			return;
		}

		int index = PlayerPrefs.GetInt("vehicle-index");
		string podName = vehicleSelectData.Vehicles[index].Prefab.name;
		bool isReused = false;
		foreach (Transform child in _podContainer)
		{
			if (child.name.Equals(podName))
			{
				child.gameObject.SetActive(true);
				_podracer = child.GetComponent<Podracer>();
				SetCameraTarget(_podracer);
				isReused = true;
			}
			else if (child.gameObject.activeInHierarchy)
			{
				child.gameObject.SetActive(false);
			}
		}

		if (isReused)
		{
			return;
		}

		GameObject newPod = Instantiate(vehicleSelectData.Vehicles[index].Prefab);
		newPod.transform.parent = _podContainer;
		newPod.name = podName;
		newPod.transform.localScale = Vector3.one * 0.008f;
		newPod.transform.localPosition = Vector3.zero;
		newPod.transform.localRotation = Quaternion.identity;
		_podracer = newPod.GetComponent<Podracer>();
		SetCameraTarget(_podracer);
	}

	private void SetCameraTarget(Podracer podracer)
	{
		if (podracer == null)
		{
			return;
		}

		_cameraTarget = podracer.CameraTarget;
	}

	private void CrashController()
	{
		_didCrash = true;
		_audioSource.volume = 0;
		Explode();
		if (_onCrashed != null) {
			_onCrashed();
		}
	}

	/// <summary>
	/// Four fixed updates give OnTriggerStay time to cancel this before the exit is reported.
	/// </summary>
	private System.Collections.IEnumerator CheckExitedDeathZone()
	{
		for (int i = 0; i < 4; i++)
		{
			yield return new WaitForFixedUpdate();
		}
		
		_isInDeathZone = false;
		if (_onExitedDeathZone != null)
		{
			_onExitedDeathZone();
		}
	}

	/// <summary>
	/// The last reached waypoint in array order wins each frame. The previous value is kept when
	/// none is reached, and the last waypoint is used only until one is first reached.
	/// </summary>
	private void UpdateCurrentWaypoint()
	{
		if (_raceManager.Waypoints == null || _raceManager.Waypoints.Length == 0)
		{
			return;
		}

		foreach (Waypoint waypoint in _raceManager.Waypoints)
		{
			if (waypoint.WasReached(transform))
			{
				_currentWaypoint = waypoint;
			}
		}

		if (_currentWaypoint == null)
		{
			_currentWaypoint = _raceManager.Waypoints[_raceManager.Waypoints.Length - 1];
		}
	}

	/// <summary>
	/// Velocity starts at zero on every call, so each call moves a share of the remaining gap set
	/// by smooth time and frame time, with no momentum carried between frames.
	/// </summary>
	private float SmoothLerp(float current, float target, float time)
	{
		var vel = 0.0f;
		return Mathf.SmoothDamp(current, target, ref vel, time);
	}

	private Vector3 SmoothLerp(Vector3 current, Vector3 target, float time)
	{
		var vel = Vector3.zero;
		return Vector3.SmoothDamp(current, target, ref vel, time);
	}
}
