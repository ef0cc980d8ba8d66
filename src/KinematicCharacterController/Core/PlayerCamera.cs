using UnityEngine;

namespace KinematicCharacterController.Core
{
    /// <summary>
    /// Orbit camera on the MainCamera object. MyPlayer hands it the look input every frame; it
    /// follows FollowTransform, turns around it and stays TargetDistance behind it, pulling in when
    /// a wall is in the way. Camera zones, dialogues and minigames steer it through the Request
    /// methods, or switch scriptIsOn off and place the transform themselves.
    /// </summary>
    public class PlayerCamera : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so scripts that look it up in Start find the camera of the loaded scene.
        /// </summary>
        public static PlayerCamera instance;

        /// <summary>
        /// Lets camera zones turn the camera to their angle on their own. Zones that lock the
        /// camera, swap its target or freeze the player turn it either way.
        /// </summary>
        public static bool autoCameraAllowed = true;

        public enum States
        {
            FreeRoam,
            Passive
        }

        /// <summary>
        /// FreeRoam: the look input turns the camera and an angle request ends once it is reached
        /// or the player looks around. Passive: the requested angle and distance keep pulling the
        /// camera back until the state goes back to FreeRoam.
        /// </summary>
        public States state = States.FreeRoam;

        public Transform Transform => transform;
        public Camera camera { get; private set; }

        public Transform FollowTransform;

        /// <summary>
        /// Colliders that never pull the camera in, such as the character's own body.
        /// </summary>
        public Collider[] IgnoredColliders = new Collider[0];

        /// <summary>
        /// Free-roam distance from the follow point.
        /// </summary>
        public float TargetDistance = 8f;

        /// <summary>
        /// Pitch limits in degrees; positive looks down on the target.
        /// </summary>
        public float MinVerticalAngle = -30f;
        public float MaxVerticalAngle = 70f;

        /// <summary>
        /// False while another script places the camera directly; UpdateWithInput then leaves the
        /// transform alone, and picks up from wherever it was left once this is true again.
        /// </summary>
        public bool scriptIsOn = true;

        /// <summary>
        /// Ignores the look input. Requests still turn the camera.
        /// </summary>
        public bool blockInput;

        /// <summary>
        /// The pitch the camera eases to. Kept between -180 and 180 after every update, so callers
        /// may hand it a raw eulerAngles.x.
        /// </summary>
        public float _targetVerticalAngle;

        /// <summary>
        /// The point the camera orbits; it eases towards FollowTransform. Setting it together with
        /// the transform moves the camera without it travelling over.
        /// </summary>
        public Vector3 _currentFollowPosition;

        /// <summary>
        /// How fast a passive camera moves to the requested distance. Every RequestDistance starts
        /// from the default, so set this after the request.
        /// </summary>
        public float requestDistanceDamping = DefaultDistanceDamping;

        // Degrees per unit of look input; MyPlayer has already scaled the input by sensitivity.
        private const float RotationSpeed = 100f;
        private const float VerticalSharpness = 12f;
        private const float FollowSharpness = 20f;
        private const float DistanceSharpness = 8f;
        private const float DefaultDistanceDamping = 2f;
        private const float DefaultBlendSpeed = 4f;
        // A blend at speed 4 takes one second.
        private const float BlendLength = 4f;
        // The camera stops this far in front of an obstruction.
        private const float ObstructionMargin = 0.2f;
        // How far a ray steps into an ignored collider to go on past it.
        private const float SkipStep = 0.01f;
        private const int MaxRaycastSteps = 16;
        private const float RequestReached = 0.1f;
        private const float CenterCameraDamping = 10f;

        private Vector3 _planarDirection = Vector3.forward;
        private float _currentVerticalAngle;
        private float _currentDistance;
        private bool _scriptWasOff;

        private bool _angleRequested;
        private float _requestedYaw;
        private float _requestedPitch;
        private float _angleDamping;

        private bool _distanceRequested;
        private float _requestedDistance;

        // 1 means no blend is running.
        private float _blendWeight = 1f;
        private float _blendSpeed;
        private Vector3 _blendFromPosition;
        private Quaternion _blendFromRotation;

        private void Awake()
        {
            instance = this;
            camera = GetComponent<Camera>();

            _planarDirection = PlanarDirection(transform.forward, Vector3.forward);
            _currentVerticalAngle = Mathf.DeltaAngle(0f, transform.eulerAngles.x);
            _targetVerticalAngle = _currentVerticalAngle;
            _currentDistance = TargetDistance;
        }

        private void Start()
        {
            ApplyFieldOfView(GameOptions.CameraFOV);
            GameOptions.OnCameraFOVChanged.AddListener(ApplyFieldOfView);
        }

        private void OnDestroy()
        {
            GameOptions.OnCameraFOVChanged.RemoveListener(ApplyFieldOfView);
        }

        private void ApplyFieldOfView(float fov)
        {
            if (camera != null)
            {
                camera.fieldOfView = fov;
            }
        }

        /// <summary>
        /// Starts following the target from right behind it, facing the way it faces.
        /// </summary>
        public void SetFollowTransform(Transform t)
        {
            FollowTransform = t;
            _planarDirection = PlanarDirection(t.forward, _planarDirection);
            _currentFollowPosition = t.position;
        }

        /// <summary>
        /// Called by MyPlayer every frame. zoomInput is MyPlayer's cameraDistance: a positive value
        /// becomes the free-roam distance, zero keeps TargetDistance. rotationInput.x turns the
        /// camera around the up axis and rotationInput.y tilts it.
        /// </summary>
        public void UpdateWithInput(float deltaTime, float zoomInput, Vector3 rotationInput)
        {
            if (!scriptIsOn || !enabled)
            {
                _scriptWasOff = true;
                return;
            }
            if (FollowTransform == null)
            {
                return;
            }

            // Another script had the camera; carry on from the pose it left behind.
            if (_scriptWasOff)
            {
                _scriptWasOff = false;
                _planarDirection = PlanarDirection(transform.forward, _planarDirection);
                _currentVerticalAngle = Mathf.DeltaAngle(0f, transform.eulerAngles.x);
            }

            if (zoomInput > 0f)
            {
                TargetDistance = zoomInput;
            }

            // Callers may have handed it a raw eulerAngles.x; wrapped before the look input is
            // added, so a look past a limit stops at that limit.
            _targetVerticalAngle = Mathf.DeltaAngle(0f, _targetVerticalAngle);
            if (!blockInput && (rotationInput.x != 0f || rotationInput.y != 0f))
            {
                // Looking around takes over from an angle request, except in a passive zone,
                // which keeps pulling the camera back.
                if (state == States.FreeRoam)
                {
                    _angleRequested = false;
                }
                _planarDirection = Quaternion.AngleAxis(rotationInput.x * RotationSpeed, Vector3.up) * _planarDirection;
                _targetVerticalAngle -= rotationInput.y * RotationSpeed;
            }

            // Center Camera turns the camera behind the player, the way the player faces.
            if (state == States.FreeRoam && !blockInput && GameInput.GetButtonDown("CenterCamera", GameInputFilter.GAME))
            {
                RequestAngle(new Vector3(_targetVerticalAngle, MyCharacterController.instance.directionObject.transform.eulerAngles.y, 0f), CenterCameraDamping);
            }

            if (_angleRequested)
            {
                float t = Sharpness(_angleDamping, deltaTime);
                Vector3 requestedDirection = Quaternion.Euler(0f, _requestedYaw, 0f) * Vector3.forward;
                float yawLeft = Vector3.SignedAngle(_planarDirection, requestedDirection, Vector3.up);
                _planarDirection = Quaternion.AngleAxis(yawLeft * t, Vector3.up) * _planarDirection;
                float pitchLeft = Mathf.DeltaAngle(_targetVerticalAngle, _requestedPitch);
                _targetVerticalAngle += pitchLeft * t;

                if (state == States.FreeRoam && Mathf.Abs(yawLeft) < RequestReached && Mathf.Abs(pitchLeft) < RequestReached)
                {
                    _angleRequested = false;
                }
            }
            _planarDirection = PlanarDirection(_planarDirection, Vector3.forward);

            _targetVerticalAngle = Mathf.Clamp(_targetVerticalAngle, MinVerticalAngle, MaxVerticalAngle);
            _currentVerticalAngle = Mathf.Lerp(_currentVerticalAngle, _targetVerticalAngle, Sharpness(VerticalSharpness, deltaTime));

            _currentFollowPosition = Vector3.Lerp(_currentFollowPosition, FollowTransform.position, Sharpness(FollowSharpness, deltaTime));

            if (state == States.Passive && _distanceRequested)
            {
                _currentDistance = Mathf.Lerp(_currentDistance, _requestedDistance, Sharpness(requestDistanceDamping, deltaTime));
            }
            else
            {
                _currentDistance = Mathf.Lerp(_currentDistance, TargetDistance, Sharpness(DistanceSharpness, deltaTime));
            }
            _currentDistance = Mathf.Max(0f, _currentDistance);

            Vector3 position;
            Quaternion rotation;
            OrbitPose(out position, out rotation);

            if (_blendWeight < 1f)
            {
                _blendWeight = Mathf.MoveTowards(_blendWeight, 1f, deltaTime * _blendSpeed / BlendLength);
                float w = Mathf.SmoothStep(0f, 1f, _blendWeight);
                position = Vector3.Lerp(_blendFromPosition, position, w);
                rotation = Quaternion.Slerp(_blendFromRotation, rotation, w);
            }

            transform.position = position;
            transform.rotation = rotation;
        }

        /// <summary>
        /// Hands the camera back smoothly: angle and distance requests are dropped and the camera
        /// blends from where it is to its orbit at the default speed. SlerpEverything right after
        /// sets a different speed.
        /// </summary>
        public void RequestSmooth()
        {
            _angleRequested = false;
            _distanceRequested = false;
            SlerpEverything(DefaultBlendSpeed);
        }

        /// <summary>
        /// Blends position and rotation from the current pose to the orbit pose; speed 4 takes one
        /// second, higher is faster. Zero or less ends any blend.
        /// </summary>
        public void SlerpEverything(float speed)
        {
            if (speed <= 0f)
            {
                _blendWeight = 1f;
                return;
            }
            _blendSpeed = speed;
            _blendWeight = 0f;
            _blendFromPosition = transform.position;
            _blendFromRotation = transform.rotation;
        }

        /// <summary>
        /// Distance used while the state is Passive.
        /// </summary>
        public void RequestDistance(float distance)
        {
            _requestedDistance = distance;
            _distanceRequested = true;
            requestDistanceDamping = DefaultDistanceDamping;
        }

        /// <summary>
        /// Turns the camera to the yaw (y) and pitch (x) of the given euler angles; roll is
        /// ignored. damping is how fast it turns; zero or less snaps at once, with no blend.
        /// </summary>
        public void RequestAngle(Vector3 angle, float damping)
        {
            _requestedYaw = angle.y;
            _requestedPitch = Mathf.Clamp(Mathf.DeltaAngle(0f, angle.x), MinVerticalAngle, MaxVerticalAngle);
            _angleDamping = damping;
            _angleRequested = true;

            if (damping <= 0f)
            {
                _planarDirection = Quaternion.Euler(0f, _requestedYaw, 0f) * Vector3.forward;
                _targetVerticalAngle = _requestedPitch;
                _currentVerticalAngle = _requestedPitch;
                _angleRequested = state == States.Passive;
                _blendWeight = 1f;

                if (scriptIsOn && FollowTransform != null)
                {
                    Vector3 position;
                    Quaternion rotation;
                    OrbitPose(out position, out rotation);
                    transform.position = position;
                    transform.rotation = rotation;
                }
            }
        }

        /// <summary>
        /// Camera pose for the current follow position, angles and distance, pulled in in front
        /// of anything solid between the follow point and the camera.
        /// </summary>
        private void OrbitPose(out Vector3 position, out Quaternion rotation)
        {
            rotation = Quaternion.LookRotation(_planarDirection, Vector3.up) * Quaternion.Euler(_currentVerticalAngle, 0f, 0f);
            Vector3 back = rotation * Vector3.back;

            float distance = FreeDistance(_currentFollowPosition, back, _currentDistance);
            if (distance < _currentDistance)
            {
                // Eases back out from here once the way is clear.
                _currentDistance = distance;
            }
            position = _currentFollowPosition + back * distance;
        }

        private float FreeDistance(Vector3 origin, Vector3 direction, float distance)
        {
            float travelled = 0f;
            for (int i = 0; i < MaxRaycastSteps && travelled < distance; i++)
            {
                RaycastHit hit;
                if (!Physics.Raycast(origin, direction, out hit, distance - travelled, Physics.AllLayers, QueryTriggerInteraction.Ignore))
                {
                    return distance;
                }
                if (!IsIgnored(hit.collider))
                {
                    return Mathf.Max(0f, travelled + hit.distance - ObstructionMargin);
                }
                // A ray that starts inside a collider does not hit it, so stepping just inside
                // the ignored collider lets the next ray go on past it.
                travelled += hit.distance + SkipStep;
                origin = hit.point + direction * SkipStep;
            }
            return distance;
        }

        private bool IsIgnored(Collider collider)
        {
            if (IgnoredColliders == null)
            {
                return false;
            }
            foreach (Collider ignored in IgnoredColliders)
            {
                if (ignored == collider)
                {
                    return true;
                }
            }
            return false;
        }

        private static Vector3 PlanarDirection(Vector3 direction, Vector3 fallback)
        {
            Vector3 planar = Vector3.ProjectOnPlane(direction, Vector3.up);
            return planar.sqrMagnitude > 0.0001f ? planar.normalized : fallback;
        }

        private static float Sharpness(float sharpness, float deltaTime) => sharpness <= 0f ? 1f : 1f - Mathf.Exp(-sharpness * deltaTime);
    }
}
