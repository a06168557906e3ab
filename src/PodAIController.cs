/*
 * Drives a computer-controlled pod: while the RaceManager reports a race in progress, it
 * accelerates to a top speed, turns away from borders found by two diagonal raycasts, and moves
 * through a CharacterController along its yaw. A very close forward hit or an instant-death
 * trigger layer eliminates it, after which Update does nothing. Laps count only when the halfway
 * trigger comes before the lap trigger, and the waypoint is refreshed after each move.
 */
using UnityEngine;

public class PodAIController : MonoBehaviour {
    [SerializeField] float _acceleration = 30f;
    [SerializeField] float _maxSpeed = 150f;
    [SerializeField] float _steerAcceleration = 10f;
    [SerializeField] float _raycastLength = 24f;
    [SerializeField] float _hitDistanceMultiplier = 12f;
    
    [SerializeField] CharacterController _controller;
    [SerializeField] LayerMask _borderLayerMask;
    [SerializeField] LayerMask _collisionLayerMask;
    [SerializeField] GameObject _explosion;
    [SerializeField] Podracer _podracer;
    
    float _speed;
    float _yaw;
    float _smoothedYaw;
    float _enemyBoostOffset;
    float _enemyBoost = 1.0f;
    bool _eliminated;
    int _currentLap = 1;
    bool _isNextLapValid;
    Waypoint _currentWaypoint;
    RaceManager _raceManager;

    public int CurrentLap {
        get { return _currentLap; }
    }

    public float Speed {
        get { return _speed; }
    }

    public Waypoint CurrentWaypoint {
        get { return _currentWaypoint; }
    }

    void Start() {
        // Starting from the spawn rotation keeps the heading from snapping on the first frame.
        _yaw = transform.eulerAngles.y;
        _raceManager = FindObjectOfType<RaceManager>();
    }

    void Update() {
        if (_eliminated) {
            return;
        }

        if (_raceManager.RacingInProgress && _eliminated == false) {
            // At 30 per second the speed reaches 150 in five seconds; outside a race it eases
            // toward zero and the pod does not move.
            _speed = Mathf.Min(_speed + (_acceleration * Time.deltaTime), _maxSpeed);
        }
        else {
            _speed = Mathf.Lerp(_speed, 0f, Time.deltaTime);
            
            return;
        }

        float distance = float.PositiveInfinity;
        Ray collisionRay = new Ray(transform.position, transform.TransformDirection(Vector3.forward));
        RaycastHit hit;
        if (Physics.Raycast(collisionRay, out hit, _raycastLength, _collisionLayerMask) &&
            hit.collider.isTrigger == false) {
            // Only a solid hit within 2 units kills; farther hits on this mask are ignored.
            if (hit.distance <= 2f) {
                Kill();

                return;
            }
        }

        bool leftIntersects = GetDistanceInDirection(transform.TransformDirection(Vector3.left + Vector3.forward), ref distance);
        bool rightIntersects = GetDistanceInDirection(transform.TransformDirection(Vector3.right + Vector3.forward), ref distance);

        // Nearer borders steer harder: a nearest hit at 6 units with a multiplier of 12 gives t =
        // 2, twice the steer acceleration per second. A left hit, also when both sides hit, raises
        // the yaw and turns right.
        if (leftIntersects || rightIntersects) {
            float t = (1f / distance) * _hitDistanceMultiplier;
            _yaw += (_steerAcceleration * Time.deltaTime) * t * (leftIntersects ? 1f : -1f);
        }

        transform.eulerAngles = new Vector3(transform.eulerAngles.x, _yaw, transform.eulerAngles.z);

        // The subtraction leaves _smoothedYaw equal to _yaw, so movement follows the heading just
        // set.
        _smoothedYaw -= (_smoothedYaw - _yaw);

        float speed = _speed + _enemyBoostOffset;
        Vector3 direction = new Vector3(Mathf.Sin(_smoothedYaw * Mathf.Deg2Rad), 0f, Mathf.Cos(_smoothedYaw * Mathf.Deg2Rad));
        Vector3 position = direction * speed;
        // Gravity is added as a fixed velocity each frame rather than accumulated.
        _controller.Move((position + Physics.gravity) * Time.deltaTime);
        UpdateCurrentWaypoint();
    }

    void OnTriggerEnter(Collider otherCollider) {
        // Counting clears the halfway flag, so crossing the lap trigger twice without the halfway
        // point adds one lap.
        if (_isNextLapValid && otherCollider == _raceManager.LapTrigger) {
            _currentLap++;
            _isNextLapValid = false;
        }
        else if (otherCollider == _raceManager.HalfwayPointTrigger) {
            _isNextLapValid = true;
        }
        else {
            // The collider's layer bit must be set in the instant-death mask.
            int otherLayer = (1 << otherCollider.gameObject.layer);
            if ((otherLayer & _raceManager.InstantDeathTriggerLayerMask) != 0) {
                Kill();
            }
        }
    }

    public void DidCollideWithPlayer() {
    }

    void Kill() {
        
        if (_explosion != null) {
            _explosion.SetActive(true);
        }

        _eliminated = true;
        // With the controller removed and the flag set, the pod no longer moves.
        Destroy(_controller);
        if (_podracer != null) {
            _podracer.Kill();
        }
    }

    /// <summary>
    /// Only a solid border hit returns true and can lower distance, keeping the nearest of both
    /// rays; misses and trigger hits return false.
    /// </summary>
    bool GetDistanceInDirection(Vector3 direction, ref float distance) {
        Ray ray = new Ray(transform.position, direction);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, _raycastLength, _borderLayerMask)) {
            if (hit.collider.isTrigger == false) {
                Debug.DrawRay(ray.origin, ray.direction * _raycastLength, Color.red);
                if (hit.distance < distance) {
                    distance = hit.distance;
                }

                return true;
            }
        }
        else {
            Debug.DrawRay(ray.origin, ray.direction * _raycastLength, Color.blue);
        }

        return false;
    }

    void UpdateCurrentWaypoint() {
        if (_raceManager.Waypoints == null || _raceManager.Waypoints.Length == 0) {
            return;
        }

        // The last reached waypoint in array order wins; until one is reached, the last waypoint
        // is used.
        foreach (var waypoint in _raceManager.Waypoints) {
            if (waypoint.WasReached(transform)) {
                _currentWaypoint = waypoint;
            }
        }

        if (_currentWaypoint == null) {
            _currentWaypoint = _raceManager.Waypoints[_raceManager.Waypoints.Length - 1];
        }
    }
}
