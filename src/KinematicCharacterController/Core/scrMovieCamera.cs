/*
 * Free-fly camera driven by Unity's input axes. It blocks the character's movement input on every
 * frame while enabled. Input adds to position and angle velocities, which are divided by their
 * friction each frame before being applied, so motion eases out after input stops.
 */
using UnityEngine;

using TMPro;
using KinematicCharacterController.Core;

namespace KinematicCharacterController.Core
{
    public class scrMovieCamera : MonoBehaviour
    {
        Vector3 velocity = new Vector3();
        public float speed = 0.1f;
        public float angleSpeed = 0.1f;
        public float friction = 1.1f;
        public float angleFriction = 1.1f;

        private Vector3 angleVelocity = new Vector3();

        MyCharacterController characterController;

        void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
        }

        void Update()
        {
            // Set every frame; this component never sets it back to false.
            characterController.blockMovementInput = true;

            velocity += transform.forward * Input.GetAxis("Vertical") * speed;
            velocity += transform.right * Input.GetAxis("Horizontal") * speed;
            if (Input.GetButton("Jump"))
            {
                velocity += new Vector3(0, 1, 0) * speed;
            }
            if (Input.GetButton("Dive"))
            {
                velocity += new Vector3(0, -1, 0) * speed;
            }
            // With friction 1.1, velocity keeps about 91% per frame. No deltaTime is used, so the
            // easing depends on frame rate.
            velocity /= friction;

            // Pitch uses the negated vertical camera axis.
            angleVelocity += new Vector3(-Input.GetAxis("VerticalCamera"), Input.GetAxis("HorizontalCamera"), 0) * angleSpeed;
            angleVelocity /= angleFriction;

            transform.position += velocity;
            transform.eulerAngles += angleVelocity;
        }
    }
}
