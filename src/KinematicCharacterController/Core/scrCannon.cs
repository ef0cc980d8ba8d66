/*
 * Captures the player when its trigger detects them, then either fires them along the cannon's
 * forward axis or carries them to a destination point. Update handles capture: it hides the
 * squisher, optionally snaps the player to the cannon, sets their state, squashes the mesh and
 * arms a one-second cooldown and a post-shot particle trail. The shot sound and rumble play on the
 * next frame. With usesDestination, BlockMovement sets traveling and FixedUpdate moves the
 * character toward destination each physics step until arrival. UnblockMovement then releases them
 * with a launch velocity.
 */
using UnityEngine;

namespace KinematicCharacterController.Core {
public class scrCannon : MonoBehaviour
{
    public float force = 15;
    public bool usesDestination = false;
    public Transform destination;
    /// <summary>
    /// Set by BlockMovement and cleared by UnblockMovement; FixedUpdate moves the player only while
    /// it is true.
    /// </summary>
    bool traveling;
    public float travelSpeed = 1;
    public AnimationCurve travelAnimation;
    public MyCharacterController.States characterState = MyCharacterController.States.Diving;
    public TriggerChecker myTrigger;
    public GameObject mesh;
    MyCharacterController characterController;
    AudioSource audioSource;
    bool canPlaySound;
    public bool forcePosition = true;
    bool emitParticleOnPlayer;
    float particleTimer;
    float postShotTimer;
    float cooldownTimer;
    Vector3 homeScale;
    scrRumbleManager rumbleManager;

    public RumbleType rumble;
    Transform cannonTransform;
    // Start is called before the first frame update
    void Start()
    {
        characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
        rumbleManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrRumbleManager>();
        
        audioSource = GetComponent<AudioSource>();
        cannonTransform = mesh.transform;
        homeScale = cannonTransform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        float t = Time.deltaTime;
        //CHECKS FOR CANNON
        if (myTrigger.foundPlayer()&&cooldownTimer<=0)
        {
            characterController.squisher.transform.localScale = new Vector3(0,0,0);
            characterController.Motor.ForceUnground();
            if (forcePosition)
            {
                characterController.Motor.SetPosition(transform.position, true);
            }
            characterController.state = characterState;
            if (usesDestination)
            {
                //Destination effect
                BlockMovement();
            }
            else
            {
                characterController.requestNewVelocity(transform.forward*force);
            }
            // Diving marks the dive as consumed; any other configured state clears that flag.
            if (characterState==MyCharacterController.States.Diving)
            {
                characterController._diveConsumed = true;
            }
            else
            {
                characterController._diveConsumed = false;
            }
            // Squashes the barrel to a quarter of its home depth. The recovery below adds
            // deltaTime/2 to z each frame, so with a home z of 1 it regrows in 1.5 seconds.
            cannonTransform.localScale = new Vector3(homeScale.x,homeScale.y,homeScale.z/4);
            canPlaySound = true;

            emitParticleOnPlayer = true;
            postShotTimer = 0;
            // While this one-second cooldown runs, capture is skipped even if the trigger still
            // reports the player.
            cooldownTimer =1;
        }
        else
        {
            // canPlaySound is set on the capture frame and consumed on the next frame, when the
            // cooldown blocks capture, so sound and rumble play once per shot.
            if (canPlaySound)
            {
                audioSource.Play();
                rumbleManager.ExecuteRumble(rumble);
                canPlaySound = false;
            }
        }
        if (cooldownTimer>0)
        {
            cooldownTimer -= t;
        }
        if (cannonTransform.localScale.z < homeScale.z)
        {
            cannonTransform.localScale += new Vector3(0,0,Time.deltaTime/2);
        }
        if (emitParticleOnPlayer)
        {
            // particleTimer gains 100 per second, so a burst fires about every 0.05 s. Burst size
            // is 5 minus the rounded seconds since the shot, e.g. 5 right after firing and 3 at
            // 2.5 s.
            particleTimer +=t*100;
            if (particleTimer>5)
            {
                
                characterController.waterParticle.Emit(5-Mathf.RoundToInt(postShotTimer));
                particleTimer = 0;
            }
            // During the trail, landing on stable ground ungrounds the player again and restores
            // the cannon's state.
            if (characterController.Motor.GroundingStatus.IsStableOnGround)
            {
                characterController.Motor.ForceUnground();
                
                characterController.state = characterState;
            }

            postShotTimer += t;
            // The trail lasts at most five seconds.
            if (postShotTimer>5)
            {
                emitParticleOnPlayer = false;
            }
        }

        //Mesh spinner
        cannonTransform.localRotation *= Quaternion.AngleAxis(24*Time.deltaTime,Vector3.forward);
        
        // Landing or a changed state ends the trail early, but only once more than a second has
        // passed since the shot.
        if (characterController.Motor.GroundingStatus.IsStableOnGround||(characterController.state != characterState))
        {
            if (postShotTimer>1)
            {
                emitParticleOnPlayer = false;
            }
            
        }
    }

    void FixedUpdate()
    {
        if (usesDestination)
        {
            if (traveling)
            {
                Vector3 lastPos;
                // horizontalDistance is the player's remaining XZ distance to the destination, and
                // fullDistance is the cannon's. Their ratio runs from about 1 at launch toward 0
                // on arrival and samples travelAnimation.
                float horizontalDistance = Vector3.Distance(
                new Vector3(characterController.transform.position.x, 0, characterController.transform.position.z),
                new Vector3(destination.position.x, 0, destination.position.z)
                );
                float fullDistance = Vector3.Distance(
                new Vector3(transform.position.x, 0, transform.position.z),
                new Vector3(destination.position.x, 0, destination.position.z)
                );
                if (characterController.transform.position != destination.position)
                {
                    // Each physics step moves travelSpeed * (0.5 + curve value). With travelSpeed
                    // 1 and a curve value of 1 that is 1.5 units. MoveTowards never overshoots, so
                    // the result eventually equals the destination exactly.
                    lastPos = Vector3.MoveTowards
                        (
                            characterController.transform.position,
                            destination.position,
                            travelSpeed * (0.5f+1*travelAnimation.Evaluate(horizontalDistance/fullDistance))
                        );
                        characterController.requestNewPosition(lastPos);
                    

                    // Arrival is detected when the returned position equals the destination.
                    if (lastPos == destination.position)
                    {
                        UnblockMovement();
                        
                    }
                }
                else
                {
                    UnblockMovement();
                }
                
            }
            
        }
        
    }

    void BlockMovement()
    {
        characterController.blockMovement = true;
        traveling = true;
        characterController.requestNewVelocity(new Vector3(0,0,0));
    }

    void UnblockMovement()
    {
        characterController.blockMovement = false;
        // The exit velocity points from the cannon to the destination, including height
        // difference, with magnitude travelSpeed * 25, e.g. 25 for travelSpeed 1.
        characterController.requestNewVelocity((destination.position-transform.position).normalized*travelSpeed*25);
        traveling = false;
    }

    void OnDrawGizmos()
    {
        if (usesDestination)
        {
            Gizmos.color = new Color(1,0.5f, 0.7f, 0.7f);
            // Uses destination whenever usesDestination is on, so it must be assigned in that
            // case.
            Gizmos.DrawSphere(destination.position, 1);
        }
    }
}
}
