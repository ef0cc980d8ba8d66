/*
 * Routes player input to the orbit camera and the character each frame. Start hides mouse input
 * through the menu helper and points the camera at the follow point. It also records the follow
 * point's local position and parent, and hands the camera the character's colliders as ignored
 * colliders. Update runs camera input before character input, so the character reads a camera
 * rotation already updated this frame. It then puts the follow point back at its recorded spot
 * unless the character blocks movement input.
 */
using KinematicCharacterController;
using UnityEngine;

namespace KinematicCharacterController.Core {
    public class MyPlayer : MonoBehaviour {
        public PlayerCamera OrbitCamera;
        public GameObject CameraFollowPoint;
        public MyCharacterController Character;
        /// <summary>
        /// Home position and parent, captured in Start. While movement input is not blocked, Update
        /// re-parents the follow point to this parent and resets it here every frame, so other code
        /// can only keep it elsewhere while it blocks input.
        /// </summary>
        private Vector3 CameraFollowPointHome;
        private Transform CameraFollowPointHomeParent;
        public float MouseSensitivity = 0.01f;
        public float cameraDistance;
        const string MouseXInput = "Mouse X";
        const string MouseYInput = "Mouse Y";
        const string MouseScrollInput = "Mouse ScrollWheel";
        const string HorizontalInput = "Horizontal";
        const string VerticalInput = "Vertical";

        private Vector3 _lookInputVector = Vector3.zero;

        void Start() {
            MenuHelpers.SetMouseInputEnabled(false);
            OrbitCamera.SetFollowTransform(CameraFollowPoint.transform);
            CameraFollowPointHome = CameraFollowPoint.transform.localPosition;
            CameraFollowPointHomeParent = CameraFollowPoint.transform.parent;
            // Collects every collider under the character, including nested children, so the
            // camera receives all of them as ignored colliders.
            OrbitCamera.IgnoredColliders = Character.GetComponentsInChildren<Collider>();
        }

        void Update() {
            // Camera first, so CameraRotation in HandleCharacterInput sees this frame's orbit.
            HandleCameraInput();
            HandleCharacterInput();

            if (!Character.blockMovementInput) {
                CameraFollowPoint.transform.parent = CameraFollowPointHomeParent;
                CameraFollowPoint.transform.localPosition = CameraFollowPointHome;
            }
        }

        private void HandleCameraInput() {
            if (MenuHelpers.GetActiveMenu() == null) {
                Vector2 camera = GameInput.GetCameraAxis(GameInputFilter.GAME);
                // Axis times both sensitivities; for example an axis of 10 with MouseSensitivity
                // 0.01 and CameraSensitivity 2 gives 0.2. The third component stays zero.
                _lookInputVector = new Vector3(camera.x * MouseSensitivity * GameOptions.CameraSensitivity, camera.y * MouseSensitivity * GameOptions.CameraSensitivity, 0f);
                if (scrDeviceManager.deviceType == scrDeviceManager.DeviceTypes.NS) {
                    _lookInputVector *= 2f;
                }
            }
            // Any open menu or an unlocked cursor zeroes the look vector. Without this, a value
            // kept from an earlier frame would keep turning the camera while a menu is open.
            if (Cursor.lockState != CursorLockMode.Locked || MenuHelpers.GetActiveMenu() != null) {
                _lookInputVector = Vector3.zero;
            }

            // Called every frame even with zero look input, with cameraDistance passed in each
            // time.
            OrbitCamera.UpdateWithInput(Time.deltaTime, cameraDistance, _lookInputVector);
        }

        private void HandleCharacterInput() {
            // A fresh struct each frame, so unset fields keep their defaults. The jump and dive
            // down and up flags only reflect this frame's edges.
            PlayerCharacterInputs characterInputs = new PlayerCharacterInputs();
            characterInputs.MoveAxisForward = GameInput.GetVerticalAxis(GameInputFilter.GAME);
            characterInputs.MoveAxisRight = GameInput.GetHorizontalAxis(GameInputFilter.GAME);
            characterInputs.CameraRotation = OrbitCamera.Transform.rotation;
            characterInputs.Jump = GameInput.GetButton("Jump", GameInputFilter.GAME);
            characterInputs.JumpDown = GameInput.GetButtonDown("Jump", GameInputFilter.GAME);
            characterInputs.JumpUp = GameInput.GetButtonUp("Jump", GameInputFilter.GAME);
            characterInputs.DiveDown = GameInput.GetButtonDown("Dive", GameInputFilter.GAME);
            characterInputs.DiveUp = GameInput.GetButtonUp("Dive", GameInputFilter.GAME);

            Character.SetInputs(ref characterInputs);
        }
    }
}
