using System.Collections.Generic;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The device manager's button icons, as the SystemMaster holds them: for each button a
        /// Joy-Con, a keyboard and an Xbox sprite, in that order ("joycon_Jump", "kb_Jump", "xbox_Jump").
        /// </summary>
        public static void ButtonIcons(scrDeviceManager manager)
        {
            List<Sprite> Icons(scrDeviceManager.Buttons button) => new List<Sprite>
            {
                new Sprite { name = "joycon_" + button }, new Sprite { name = "kb_" + button }, new Sprite { name = "xbox_" + button },
            };
            manager.spritesJump = Icons(scrDeviceManager.Buttons.Jump);
            manager.spritesDive = Icons(scrDeviceManager.Buttons.Dive);
            manager.spritesAction = Icons(scrDeviceManager.Buttons.Action);
            manager.spritesMove = Icons(scrDeviceManager.Buttons.Move);
            manager.spritesCamera = Icons(scrDeviceManager.Buttons.Camera);
            manager.spritesCameraRecenter = Icons(scrDeviceManager.Buttons.CameraRecenter);
            manager.spritesExtra = Icons(scrDeviceManager.Buttons.Extra);
            manager.spritesTriggers = Icons(scrDeviceManager.Buttons.Triggers);
            manager.spritesHUD = Icons(scrDeviceManager.Buttons.HUD);
            manager.spritesMenu = Icons(scrDeviceManager.Buttons.Menu);
            manager.spritesLetters = Icons(scrDeviceManager.Buttons.Letters);
        }

        /// <summary>
        /// A hint panel on a canvas: the glyph of one button from the device manager's icons, and
        /// the camera hint shown for keyboard and mouse or for a controller.
        /// </summary>
        public static GameObject ControlHints(scrDeviceManager.Buttons button)
        {
            var canvas = UI(null, "ControlHints");
            canvas.AddComponent<Canvas>();
            var glyph = UI(canvas, button + "Glyph");
            glyph.AddComponent<Image>();
            glyph.AddComponent<scrGetButtonSprite>().button = button;
            var axis = UI(canvas, "CameraHint");
            var hint = axis.AddComponent<scrAxisDisplayer>();
            hint.KeyboardMouse = UI(axis, "KeyboardMouse").AddComponent<CanvasGroup>();
            hint.Controller = UI(axis, "Controller").AddComponent<CanvasGroup>();
            return canvas;
        }

        /// <summary>An object that plays a rumble once when it starts.</summary>
        public static scrExecuteRumble RumbleOnStart(float amplitude, float duration)
        {
            var rumble = ScriptableObject.CreateInstance<RumbleType>();
            rumble.name = "rumbleOnStart";
            rumble.duration = duration;
            rumble.amplitudeLow = rumble.amplitudeHigh = AnimationCurve.Linear(0f, amplitude, 1f, 0f);
            rumble.frequencyLow = rumble.frequencyHigh = rumble.pcLeft = rumble.pcRight = AnimationCurve.Linear(0f, amplitude, 1f, 0f);
            var execute = new GameObject("Rumble").AddComponent<scrExecuteRumble>();
            execute.rumble = rumble;
            return execute;
        }

        /// <summary>A billboard that turns to the camera: flat ones only about the up axis, and on every frame.</summary>
        public static GameObject Billboard(Vector3 position, bool flat)
        {
            var go = new GameObject(flat ? "FlatBillboard" : "Billboard", typeof(MeshRenderer));
            go.transform.position = position;
            if (flat)
            {
                go.AddComponent<scrQuadLookAtCameraFlat>().ForceLookAt = true;
            }
            else
            {
                go.AddComponent<scrLookAtCameraFull>();
            }
            return go;
        }

        /// <summary>
        /// A camera zone: a trigger box at center, and the transform whose angles the camera takes
        /// while the player is inside, at the given distance.
        /// </summary>
        public static scrPassiveCameraArea PassiveCameraArea(Vector3 center, Vector3 size, Vector3 angles, float distance)
        {
            var go = new GameObject("PassiveCameraArea");
            go.transform.position = center;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            var angle = Child(go, "RequestedAngle");
            angle.transform.eulerAngles = angles;
            var area = go.AddComponent<scrPassiveCameraArea>();
            area.requestedAngleTransform = angle.transform;
            area.requestedDistance = distance;
            return area;
        }
    }
}
