using KinematicCharacterController.Core;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// One of the handsome frogs: an NPC whose talk zone starts its conversation, and the saver
        /// that marks the frog of this world as met once that talk is no longer new.
        /// </summary>
        public static scrHandsomefrogSaver HandsomeFrog(Vector3 position)
        {
            var trigger = NPC("HandsomeFrog", position, "frogTalk");
            var saver = trigger.gameObject.AddComponent<scrHandsomefrogSaver>();
            saver.textboxTrigger = trigger;
            return saver;
        }
    }
}
