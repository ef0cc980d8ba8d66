/*
 * Runs a player character on a kinematic motor as a state machine over the States enum. SetInputs
 * turns raw input into camera-relative move vectors and buffered jump and dive flags. The motor
 * then calls UpdateVelocity, which applies landing effects, gravity, per-state movement, jumps,
 * wall slides, dives, hurt knockback and the flight back to a start point. AfterCharacterUpdate
 * then expires the buffers and resets the flags that depend on standing on ground. Other objects
 * steer the character through the request methods, which only store a value and a flag;
 * UpdateVelocity applies them near its end, so for that frame they override its own result.
 */
using KinematicCharacterController;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using System.Collections.Generic;

namespace KinematicCharacterController.Core
{
    /// <summary>
    /// Mixes inspector tuning values with private per-frame flags; most flags are set in one
    /// callback and consumed in a later one, so the order SetInputs, UpdateVelocity,
    /// AfterCharacterUpdate matters when moving code between them.
    /// </summary>
    public class MyCharacterController : BaseCharacterController
    {

        /// <summary>
        /// UpdateVelocity branches on the current value, and many checks list the exact states they
        /// accept, so a new value gets none of those behaviours until it is added to those checks.
        /// </summary>
        public enum States
        {
            Normal,
            Diving,
            LedgeHanging,
            WallJumping,
            Hurt,
            Swimming,
            Climbing,
            PreWalljump,
            Sitting,
            Occupied,
            SecretMove,
            backToDaisy,
        }


        public GameObject directionObject;
        public Squisher squisher;

        public ParticleSystem dustParticleFeet;
        public ParticleSystem dustParticleMid;
        private float dustParticleTimer;
        public ParticleSystem waterParticle;
        public PlayerAnimations playerAnimationManager;

        /// <summary>
        /// Assigned in OnEnable, so other code reaches whichever controller was enabled last.
        /// </summary>
        public static MyCharacterController instance;

        /// <summary>
        /// Written in Start and at the end of every AfterCharacterUpdate, so readers see the
        /// position after the latest motor update.
        /// </summary>
        public static Vector3 position;

        [Header("Events")]
        public UnityEvent eventJump;
        public UnityEvent eventLand;

        [Header("Sound")]
        public GameObject audioOneShot;

        public scrInstantiable audioFootstep;
        public AudioSource audioSlide;
        public float audioSlideVolume = 0.3f;
        public float audioSlideVelocity = 1;

        public List<AudioClip> diveSounds = new List<AudioClip>();
        public List<AudioClip> impactSounds = new List<AudioClip>();
        public List<AudioClip> hurtSounds = new List<AudioClip>();
        public List<AudioClip> hangSounds = new List<AudioClip>();
        public List<AudioClip> wallJumpSounds = new List<AudioClip>();
        public List<AudioClip> wallClimbSounds = new List<AudioClip>();
        public List<AudioClip> RecoverSounds = new List<AudioClip>();
        public float diveSoundVolume = 0.25f;
        public float hurtSoundVolume = 0.6f;
        public float hangSoundVolume = 0.6f;
        public float wallJumpSoundVolume = 0.6f;
        public float recoverSoundVolume = 0.6f;
        public float wallClimbSoundVolume = 1f;

        public List<AudioClip> SuperSquishSounds = new List<AudioClip>();
        public float SuperSquishSoundVolume = 0.8f;

        [Header("Rumble")]
        private scrRumbleManager rumbleManager;
        public RumbleType rumbleBoing;
        public RumbleType rumbleSplash;
        public RumbleType rumbleLightBurst;
        public RumbleType rumbleSlide;
        public RumbleType rumbleShake;

        [Header("State")]
        public States state = States.Normal;

        public bool _blockMovementInput = false;
        /// <summary>
        /// Reads true while the own flag is set or any menu is open; the setter only writes the
        /// flag, so closing a menu frees input without touching it.
        /// </summary>
        public bool blockMovementInput
        {
            get
            {
                return _blockMovementInput || MenuHelpers.GetActiveMenu() != null;
            }
            set
            {
                _blockMovementInput = value;
            }
        }
        /// <summary>
        /// Runs from 0 to 1 during the backToDaisy flight and is used both as the lerp factor and
        /// as the curve input.
        /// </summary>
        private float backToDaisyTimer = 0;
        private Vector3 backToDaisyStartPos;
        public bool blockMovement;

        public GameObject currentDaisy;
        /// <summary>
        /// Spawn position from Start; the backToDaisy flight falls back to it when currentDaisy is
        /// null.
        /// </summary>
        private Vector3 startPos;

        public Transform waterSurface;
        public Transform levelBottom;

        public bool isTouchingWater;

        [Header("Secret Move")]
        public float secretMoveForce = 50;
        public float secretMoveWaitTime = 2;
        public int secretMoveCost = 20;
        public List<AudioClip> secretMoveSounds = new List<AudioClip>();
        public List<AudioClip> secretMoveWindupSounds = new List<AudioClip>();
        public List<AudioClip> secretMoveReadySounds = new List<AudioClip>();
        public List<AudioClip> secretMoveNoSounds = new List<AudioClip>();

        [Header("Stable Movement")]
        public float MaxStableMoveSpeed = 10f;
        public float StableMovementSharpness = 15f;
        public float OrientationSharpness = 10f;

        [Header("Air Movement")]
        public float MaxAirMoveSpeed = 10f;
        public float AirAccelerationSpeed = 5f;
        public float Drag = 0.5f;

        [Header("Water Movement")]
        public float MaxWaterMoveSpeed = 10f;
        public float WaterMovementSharpness = 3f;
        public float WaterDepth = 0.5f;
        public float WaterJumpSpeed = 10f;
        public float floatSpeed = 8f;

        [Header("Climb Movement")]
        public float MaxClimbStableMoveSpeed = 10f;
        public float ClimbStableMovementSharpness = 15f;

        [Header("Jumping")]
        public bool AllowJumpingWhenSliding;
        public float JumpPreGroundingGraceTime;
        public float JumpPostGroundingGraceTime;

        public float JumpSpeed = 10f;
        public float jumpReleaseDamping = 2f;

        [Header("Airhop")]
        public float AirhopForce;
        public int AirhopAmount = 1;
        public List<AudioClip> airhopSounds;
        public float airhopSoundVolume = 0.5f;

        [Header("Wall Jumping")]
        public float WallJumpSpeed = 5f;
        public float WallUpwardsJumpSpeed = 5f;
        public float WallJumpMoveBlockDuration = 0.5f;
        public float PrewalljumpUpslideForce = 5f;
        /// <summary>
        /// Starts at infinity so the wall-jump grace window is closed until the first wall slide;
        /// UpdateVelocity only advances it while it is below PrewalljumpReleaseDuration + 1, so it
        /// stops growing once the window is long closed.
        /// </summary>
        private float PrewalljumpReleaseTimer = Mathf.Infinity;
        private float PrewalljumpReleaseDuration = 0.3f;
        /// <summary>
        /// Fades from 1 to 0 during a wall slide and scales the slide velocity, dust and slide
        /// sound; it is set back to 1 on every frame outside PreWalljump.
        /// </summary>
        private float PrewalljumpSlideTimer = 0;
        /// <summary>
        /// Set when the player steers away from a wall slide or hangs on a ledge; blocks a new wall
        /// slide until the character stands on stable ground or starts a dive.
        /// </summary>
        private bool stoppedPrewalljump;

        [Header("Hurting")]
        public float HurtJumpSpeed = 5f;
        public float HurtUpwardsJumpSpeed = 5f;

        public AnimationCurve backToDaisyCurve;

        [Header("Diving")]
        public float DiveSpeed = 15f;
        public float DiveUpwardsSpeed = 10f;
        public float DiveDrag = 3f;
        public float DiveMinVelocity = 2f;
        public float DiveCancelHopSpeed = 5f;
        public float diveReleaseDamping = 2f;
        public float DiveCancelVelocityDamp;
        /// <summary>
        /// Reset to 1 at each dive and lowered on every grounded diving frame, so a slide slows
        /// down more the longer it lasts.
        /// </summary>
        private float DiveVelocityMultiplier;
        /// <summary>
        /// How long a dive press stays buffered in SetInputs before it is dropped.
        /// </summary>
        public float _waitAfterDiveRequest = 0.5f;

        [Header("Triggers")]
        public TriggerChecker trigFrontTop;
        public TriggerChecker trigFrontTop2;
        public TriggerChecker trigFrontMid;
        public TriggerChecker trigNear;

        [Header("SFX")]
        public scrInstantiable sfxSplash;

        [Header("Misc")]

        public bool RotationObstruction;
        public Vector3 DefaultGravity = new Vector3(0f, -30f, 0f);
        private Vector3 Gravity = new Vector3(0f, -30f, 0f);
        public Transform MeshRoot;

        /// <summary>
        /// Infinity so no jump looks recently requested before the first press.
        /// </summary>
        private float _timeSinceJumpRequested = Mathf.Infinity;
        /// <summary>
        /// Set while airborne whenever vertical speed exceeds 40, and cleared by the next landing,
        /// which then plays the heavy landing effects.
        /// </summary>
        private bool canLandHard = false;
        private float highestYVelocity;
        private Vector3 _moveInputVector;
        /// <summary>
        /// Taken before blockMovementInput zeroes the move vector, so it still holds the player's
        /// stick input while movement is blocked.
        /// </summary>
        public Vector3 moveInputVectorCopy;
        private Vector3 _rawMoveInputVector;
        private Vector3 _lookInputVector;
        private bool _jumpRequested = false;
        /// <summary>
        /// True for one SetInputs cycle after the jump button goes up, because the next SetInputs
        /// call clears it first.
        /// </summary>
        private bool _jumpReleased = false;
        /// <summary>
        /// Set by every jump helper and cleared in AfterCharacterUpdate on ground, so one ground
        /// contact allows one normal jump.
        /// </summary>
        private bool _jumpConsumed = false;
        /// <summary>
        /// Keeps AfterCharacterUpdate from clearing _jumpConsumed on the same frame a jump starts
        /// while the motor still reports ground.
        /// </summary>
        private bool _jumpedThisFrame = false;
        private bool _airhopRequested = false;
        private bool _jumpHeld = false;
        private Vector3 _wallNormal = Vector3.zero;
        private float _wallJumpTimer = 0;
        private bool _hurtRequested = false;
        /// <summary>
        /// Time spent without jumpable ground; a normal jump is still allowed while it is at most
        /// JumpPostGroundingGraceTime.
        /// </summary>
        private float _timeSinceLastAbleToJump = 0f;
        public bool _diveRequested = false;
        public bool _diveReleaseRequested = false;
        /// <summary>
        /// Starts true, so no dive is possible until ground contact, a climb, a ledge hang,
        /// swimming or AllowDive clears it.
        /// </summary>
        public bool _diveConsumed = true;
        private float _timeSinceDiveRequest;
        public bool _wallclimbRequested = false;
        private Vector3 direction;
        private bool canLand;
        /// <summary>
        /// Velocity saved near the end of the previous UpdateVelocity, before external requests are
        /// applied; landing effects and GetCurrentVelocity read it.
        /// </summary>
        private Vector3 readCurrentVelocity;
        private bool _newVelocityRequested = false;
        private Vector3 newVelocityRequest;
        private bool _newVerticalVelocityRequested = false;
        private float newVerticalVelocityRequest;
        private bool _addVelocityRequested = false;
        private Vector3 newPositionRequest;
        private bool _newPositionRequested = false;
        private Vector3 addVelocityRequest;
        private bool _newDirectionRequested = false;
        private Vector3 newDirectionRequest;
        private bool _climbRequested = false;
        private bool _stopClimbRequested = false;
        private Transform myClimbableTransform;
        private Transform myClimbStopTransform;
        private float myClimbMultiplier;
        /// <summary>
        /// Static and one-shot: GetGroundTag returns it once and then clears it, so it affects only
        /// the next footstep call of any controller.
        /// </summary>
        public static string overrideGroundTag = "";
        private float hurtSafetyTimer = 0;
        private GameObject newFootstep;
        private bool isColliding = false;

        //Secret Moves

        public bool lockedZAxis = false;
        public float lockedZAxisLocation = 0;

        /// <summary>
        /// Seconds the jump button has been held for the secret move; cleared on every frame the
        /// button is not held.
        /// </summary>
        public float secretMoveTimer = 0;
        public ParticleSystem secretMoveParticles;
        public ParticleSystem secretMoveParticles2;
        public ParticleSystem appleParticles;
        public bool SMplayedReadySound = false;
        public bool SMplayedWindupSound = false;




        void OnEnable()
        {
            // Registers this controller as the shared instance each time it is enabled.
            instance = this;


        }
        void Start()
        {
            direction = transform.forward;
            // Needs objects tagged "SystemMaster", "instancesFootsteps" and "instancesSplashes" in
            // the scene; if one is missing, GetComponent is called on null and Start throws.
            rumbleManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrRumbleManager>();

            audioFootstep = GameObject.FindGameObjectWithTag("instancesFootsteps").GetComponent<scrInstantiable>();
            sfxSplash = GameObject.FindGameObjectWithTag("instancesSplashes").GetComponent<scrInstantiable>();

            if (this.eventJump == null)
            {
                this.eventJump = new UnityEvent();
            }

            // Kept stopped here so they only run when the secret move fires.
            secretMoveParticles.Stop();
            secretMoveParticles2.Stop();

            // Both the static position and startPos take the spawn point.
            position = startPos = transform.position;
         
        }

        /// <summary>
        /// Called each frame with fresh input; it converts the move axes to a camera-relative
        /// vector on the character plane and turns button edges into flags that UpdateVelocity
        /// reads later in the motor cycle.
        /// </summary>
        public void SetInputs(ref PlayerCharacterInputs inputs)
        {
            // Clamp input
            Vector3 moveInputVector = Vector3.ClampMagnitude(new Vector3(inputs.MoveAxisRight, 0f, inputs.MoveAxisForward), 1f);

            // Calculate camera direction and rotation on the character plane
            Vector3 cameraPlanarDirection = Vector3.ProjectOnPlane(inputs.CameraRotation * Vector3.forward, Motor.CharacterUp).normalized;
            // When the camera looks straight along CharacterUp its forward vector projects to
            // zero, so the camera's up vector supplies the planar heading instead.
            if (cameraPlanarDirection.sqrMagnitude == 0f)
            {
                cameraPlanarDirection = Vector3.ProjectOnPlane(inputs.CameraRotation * Vector3.up, Motor.CharacterUp).normalized;
            }
            Quaternion cameraPlanarRotation = Quaternion.LookRotation(cameraPlanarDirection, Motor.CharacterUp);

            // Climbing reads this raw, non-camera-relative copy so pushing forward always climbs
            // up whatever the camera does.
            _rawMoveInputVector = Vector3.ClampMagnitude(new Vector3(inputs.MoveAxisRight, 0f, inputs.MoveAxisForward), 1f);
            _moveInputVector = cameraPlanarRotation * moveInputVector;
            _lookInputVector = cameraPlanarDirection;
            moveInputVectorCopy = _moveInputVector;

            // The press is buffered with a timestamp; AfterCharacterUpdate drops it once it is
            // older than JumpPreGroundingGraceTime, so a press just before landing still jumps.
            if (inputs.JumpDown)
            {
                if (state != States.Sitting)
                {
                    _timeSinceJumpRequested = 0f;
                    _jumpRequested = true;
                }
                
            }
                

            if (inputs.Jump)
            {
                if (state != States.Sitting)
                {
                    _jumpHeld = true;
                }
                    
            }
            else
            {
                _jumpHeld = false;
            }

            // Clearing the previous release first keeps the flag alive for only one cycle unless
            // UpdateVelocity has already consumed it.
            if (_jumpReleased)
            {
                _jumpReleased = false;
            }

            if (inputs.JumpUp)
            {
                _jumpReleased = true;
            }

            // A dive press is buffered: it stays requested until a dive branch clears it or the
            // buffer below runs out.
            if (inputs.DiveDown)
            {
                if (state != States.Sitting)
                {
                    _diveRequested = true;
                    _timeSinceDiveRequest = 0;
                }
                

            }
            if (inputs.DiveUp)
            {
                _diveReleaseRequested = true;
            }

            // With _waitAfterDiveRequest at 0.5, a press keeps _diveRequested true for about half
            // a second of SetInputs calls, then it is dropped.
            if (_timeSinceDiveRequest < _waitAfterDiveRequest)
            {
                _timeSinceDiveRequest += Time.deltaTime;
            }
            else
            {
                _diveRequested = false;
            }

            // Only the jump, release, dive and move inputs are cleared; _jumpHeld and
            // _diveReleaseRequested keep their values while input is blocked.
            if (blockMovementInput)
            {
                _jumpRequested = false;
                _jumpReleased = false;
                _diveRequested = false;

                _moveInputVector = Vector3.zero;
            }
        }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called before the character begins its movement update
        /// </summary>
        public override void BeforeCharacterUpdate(float deltaTime)
        {
  
           

        }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is where you tell your character what its rotation should be right now. 
        /// This is the ONLY place where you should set the character's rotation
        /// </summary>
        public override void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
        {

            
            if (_lookInputVector != Vector3.zero && OrientationSharpness > 0f)
            {
                
                if (state == States.Normal)
                {
                    
                    
                }
            }
        }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is where you tell your character what its velocity should be right now. 
        /// This is the ONLY place where you can set the character's velocity
        /// </summary>
        public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
        {
      

            // Runs the whole per-frame movement: facing, landing, gravity, climbing, ledges,
            // per-state movement, jumps, secret move, wall climbing and sliding, dives, hurt, the
            // flight back, and last the external requests and clamps. Later steps overwrite
            // earlier ones, so the order decides which behaviour wins.
            Vector3 targetMovementVelocity = Vector3.zero;

            //Turn sideways

            if (Vector3.Magnitude(new Vector3(_moveInputVector.x, 0, _moveInputVector.z)) > 0.01f)
            {
                // The facing only follows input in Normal and Swimming; other states keep the
                // direction set when they started.
                if (state == States.Normal || state==States.Swimming)
                {
                   
                        direction = Vector3.Normalize(new Vector3(_moveInputVector.x, 0, _moveInputVector.z));
                        directionObject.transform.LookAt(directionObject.transform.position + direction);
                    
                }
            }

            
            //Turn straight ahead vertically
            if (_newDirectionRequested)
            {
                // The request is consumed on this frame whatever the state, so a request made
                // during another state is lost, not delayed.
                if (Vector3.Magnitude(newDirectionRequest) > 0.01f)
                {
                    if (state == States.Normal || state == States.Swimming)
                    {
                        direction = Vector3.Normalize(new Vector3(newDirectionRequest.x, 0, newDirectionRequest.z));
                        directionObject.transform.LookAt(directionObject.transform.position + direction);
                    }
                }
                _newDirectionRequested = false;
            }
       

            //Landing

            if (Motor.GroundingStatus.IsStableOnGround)
            {

                // canLand is only true after at least one airborne frame, so landing effects play
                // once per touchdown.
                if (canLand)
                {
                    eventLand.Invoke();

                    // A hard landing needs a vertical speed above 40 at some point in the fall.
                    if (canLandHard)
                    {
                        squisher.SuperSquish();

                        rumbleManager.ExecuteRumble(rumbleBoing);

                        dustParticleFeet.Emit(12);

                        canLandHard = false;

                        GameObject audioPlayer = Instantiate(audioOneShot);
                        audioPlayer.transform.position = transform.position;
                        audioPlayer.GetComponent<scrAudioOneShot>().setup(SuperSquishSounds, SuperSquishSoundVolume, 0.7f);
                    }
                    else
                    {
                        squisher.Squish();

                        dustParticleFeet.Emit(3);
                        GameObject audioPlayer = Instantiate(audioOneShot);
                        audioPlayer.transform.position = transform.position;
                        // Volume is max(-vy/160, 0.5) * 0.4 from last frame's falling speed: at vy
                        // = -20 it is 0.5 * 0.4 = 0.2; at vy = -120 it is 0.75 * 0.4 = 0.3.
                        audioPlayer.GetComponent<scrAudioOneShot>().setup(impactSounds, Mathf.Max(-readCurrentVelocity.y / 160,0.5f)*0.4f, Random.Range(1.3f, 1.8f));
                    }

                    canLand = false;
                    //setup footstep
                    newFootstep = audioFootstep.Instantiate(); 
                    // Footstep strength is the falling speed over 20, so vy = -20 gives 1; the two
                    // calls each read GetGroundTag, so a one-shot override tag is used by the
                    // first only.
                    newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), -readCurrentVelocity.y/20, transform.position,0);
                    //footstep after one frame so the footstep isnt directionless and doubled
                    newFootstep = audioFootstep.Instantiate(); 
                    newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), -readCurrentVelocity.y/20, transform.position, 0.02f + Random.Range(0f, 0.08f));

                }
            }
            else
            {
                // Being airborne arms the next landing.
                canLand = true;
                if (Motor.Velocity.y < highestYVelocity)
                {
                    highestYVelocity = Motor.Velocity.y;
                }

                // Either direction counts, so a fast rise of more than 40 also arms the hard
                // landing.
                if (Mathf.Abs(Motor.Velocity.y) > 40)
                {
                    canLandHard = true;
                }
            }

       

            //Wall Jumping

            if (_wallJumpTimer > 0)
            {
                // Counts down in real frame time; once it reaches zero a WallJumping state returns
                // to Normal.
                _wallJumpTimer -= Time.deltaTime;
            }
            else
            {
                if (state == States.WallJumping)
                {
                    state = States.Normal;
                }
            }


            //Gravity

            if (state != States.LedgeHanging && state != States.Climbing && state != States.Swimming )

            {

                // Gravity is skipped for ledge hanging, climbing and swimming, and also for Normal
                // on stable ground; every other state accelerates downward, even when grounded.
                if (state != States.Normal || !Motor.GroundingStatus.IsStableOnGround)


                currentVelocity += Gravity * deltaTime;
            }

            // While below the window end it keeps counting, so a jump within
            // PrewalljumpReleaseDuration (0.3 s) after leaving a wall slide is still a wall jump.
            if (PrewalljumpReleaseTimer < PrewalljumpReleaseDuration +1)
            {
                PrewalljumpReleaseTimer += deltaTime;
            }


            //Climbing

            if (_climbRequested)
            {
                // Starts climbing: motion stops, the horizontal position is snapped onto the
                // climbable through a position request applied at the end of this method, and the
                // character faces opposite the climbable's forward.
                state = States.Climbing;
                currentVelocity = new Vector3(0, 0, 0);
                requestNewPosition(new Vector3(myClimbableTransform.position.x, transform.position.y, myClimbableTransform.position.z));
                direction = -myClimbableTransform.forward;
                directionObject.transform.forward = direction;
                GameObject audioPlayer = Instantiate(audioOneShot);
                audioPlayer.transform.position = transform.position;
                audioPlayer.GetComponent<scrAudioOneShot>().setup(airhopSounds, airhopSoundVolume, Random.Range(0.8f, 1.8f));

                //Animation
                playerAnimationManager.DoWobble(8, 30, 0.5f);
                // Entering a climb makes a dive available again.
                _diveConsumed = false;

                _climbRequested = false;
            }

            if (state == States.Climbing)
            {
                // Speed follows the climbable's up axis times the raw forward input, so pulling
                // back climbs down; the lerp closes part of the gap each frame as in Normal
                // movement.
                targetMovementVelocity = (myClimbableTransform.up) * _rawMoveInputVector.z * MaxClimbStableMoveSpeed;
                currentVelocity = Vector3.Lerp(currentVelocity, targetMovementVelocity, 1f - Mathf.Exp(-ClimbStableMovementSharpness * deltaTime));

                if (blockMovementInput || blockMovement)
                {
                    currentVelocity = new Vector3(0, 0, 0);
                }

                // Pulling back while standing on ground leaves the climb and turns the character
                // to face away from it.
                if (Motor.GroundingStatus.IsStableOnGround && _rawMoveInputVector.z < 0)
                {
                    state = States.Normal;
                    direction = myClimbableTransform.forward;
                    directionObject.transform.forward = direction;
                }
            }

            if (_stopClimbRequested)
            {
                // Only a stop for the transform being climbed counts; for any other transform the
                // request stays pending.
                if (myClimbStopTransform == myClimbableTransform)
                {
                    state = States.Normal;

                    if (transform.position.y > myClimbableTransform.position.y)
                    {
                        // Leaving above the climbable's origin pops the character up: the whole
                        // jump vector is divided by 1.5, so with JumpSpeed 10 it rises at about
                        // 6.7.
                        currentVelocity = ReturnJump(currentVelocity, JumpSpeed) / 1.5f;

                        GameObject sfx = Instantiate(audioOneShot);
                        sfx.transform.position = transform.position;
                        sfx.GetComponent<scrAudioOneShot>().setup(diveSounds, diveSoundVolume, Random.Range(0.8f, 1.8f));

                        squisher.Squish();
                    }

                    _stopClimbRequested = false;
                }
            }
            //Ledgehanging
            if (trigFrontMid.SearchTag("Hangable") != null)
            {

                // A ledge grabs a character that is falling or nearly still in Normal, or in
                // Diving, Hurt or PreWalljump; rising Normal jumps pass through.
                if ((state == States.Normal && currentVelocity.y < 0.1f) || state == States.Diving || state == States.Hurt || state == States.PreWalljump)

                {

                    if (state != States.LedgeHanging)
                    {
                        GameObject sfx = Instantiate(audioOneShot);
                        sfx.transform.position = transform.position;
                        sfx.GetComponent<scrAudioOneShot>().setup(hangSounds, hangSoundVolume, Random.Range(0.8f, 1.8f));

                        playerAnimationManager.DoWobble(10, 20, 0.4f);

                      
                        Collider col = trigFrontMid.SearchTag("Hangable");
                        direction = col.transform.forward;
                        directionObject.transform.forward = direction;
                        // Snaps the hang point about 0.71 units behind the ledge along its forward
                        // axis and 1.5 units below it, facing the ledge's forward direction.
                        requestNewPosition(col.transform.position -col.transform.forward/1.4f + new Vector3(0, -1.5f, 0));
                    }

                    // Holding zero velocity here, and again later in the method, keeps the
                    // character still while hanging.
                    currentVelocity = new Vector3(0, 0, 0);
                    state = States.LedgeHanging;

          
                  
                }
            }

            //States
            if (state == States.Diving)
            {
                //Change velocity directions
                if (_moveInputVector.sqrMagnitude > 0f)
                {
                    // Steering in a dive works as in the air but at half the acceleration, so a
                    // dive is harder to redirect.
                    targetMovementVelocity = _moveInputVector * MaxAirMoveSpeed;
                    if (Motor.GroundingStatus.FoundAnyGround)
                    {
                        Vector3 perpenticularObstructionNormal = Vector3.Cross(Vector3.Cross(Motor.CharacterUp, Motor.GroundingStatus.GroundNormal), Motor.CharacterUp).normalized;
                        targetMovementVelocity = Vector3.ProjectOnPlane(targetMovementVelocity, perpenticularObstructionNormal);
                    }

                    Vector3 velocityDiff = Vector3.ProjectOnPlane((targetMovementVelocity - currentVelocity), Gravity);
                    currentVelocity += velocityDiff * AirAccelerationSpeed * 0.5f * deltaTime;
                }

                //Cancel with Release
                if (_diveReleaseRequested)
                {
                    // Releasing the dive divides only horizontal speed; with diveReleaseDamping 2
                    // a horizontal speed of 20 becomes 10.
                    currentVelocity = new Vector3(currentVelocity.x / diveReleaseDamping, currentVelocity.y, currentVelocity.z / diveReleaseDamping);
                    _diveReleaseRequested = false;
                }

                // A grounded dive slower than DiveMinVelocity ends with a recovery hop back to
                // Normal.
                if (currentVelocity.magnitude < DiveMinVelocity && Motor.GroundingStatus.IsStableOnGround)
                {
                    currentVelocity = ReturnJump(currentVelocity, JumpSpeed);
                    state = States.Normal;

                    Motor.ForceUnground();
                    playerAnimationManager.DoFlip(1, 5, false);
                    dustParticleMid.Emit(8);

                    GameObject sfx = Instantiate(audioOneShot);
                    sfx.transform.position = transform.position;
                    sfx.GetComponent<scrAudioOneShot>().setup(RecoverSounds, recoverSoundVolume, Random.Range(0.8f, 1.8f));

                }
                if (Motor.GroundingStatus.IsStableOnGround)
                {
                    // Each grounded frame scales velocity by the multiplier and lowers it by
                    // DiveDrag/250; with DiveDrag 3 it goes 1, 0.988, 0.976 and so on, so the
                    // slide brakes harder over time.
                    currentVelocity *= DiveVelocityMultiplier;
                    DiveVelocityMultiplier -= DiveDrag/250;
                    
            

                    // The counter grows by 100 per second and emits a dust puff each time it
                    // passes 5, about every 0.05 s.
                    dustParticleTimer += Time.deltaTime * 100;
                    if (dustParticleTimer > 5)
                    {
                        dustParticleFeet.Emit(1);
                        dustParticleTimer = 0;
                    }

                    // Raises slide volume by 8 per second; the common decay and clamp near the end
                    // of this method then cap it by slide speed.
                    audioSlide.volume += (deltaTime * 8);
                    audioSlideVelocity = currentVelocity.magnitude / 80;

                    if (rumbleManager.rumbleType != rumbleSlide)
                    {
                        rumbleManager.ExecuteRumble(rumbleSlide);
                    }
                }
                else
                {
                    currentVelocity *= (1f / (1f + (Drag * deltaTime)));
                }
                currentVelocity *= (1f / (1f + (Drag * deltaTime)));
            }
            else if (state == States.Swimming)
            {
                // Swimming keeps the dive available.
                _diveConsumed = false;
                
                //Movement
                Vector3 targetSwimVelocity = Vector3.Cross(_moveInputVector, Motor.CharacterUp);
                // The input is turned onto the plane of the ground normal, so the target speed is
                // the input magnitude times MaxWaterMoveSpeed; the lerp with
                // WaterMovementSharpness makes water motion slower to respond.
                targetMovementVelocity = Vector3.Cross(Motor.GroundingStatus.GroundNormal, targetSwimVelocity).normalized * _moveInputVector.magnitude * MaxWaterMoveSpeed;
                currentVelocity = Vector3.Lerp(currentVelocity, targetMovementVelocity, 1f - Mathf.Exp(-WaterMovementSharpness * deltaTime));

                //Water surface limitation
                if (Motor.GroundingStatus.IsStableOnGround && transform.position.y < waterSurface.position.y - WaterDepth*2)
                {
                    // Deeper than twice WaterDepth below the surface the motor is forced off the
                    // ground so the float below can lift the character.
                    Motor.ForceUnground();
                }
                //Make player float
                if (transform.position.y < waterSurface.position.y - WaterDepth)
                {
                    // Below the rest depth the character is pushed up by 8 units per second each
                    // second.
                    currentVelocity += new Vector3(0, 8 * deltaTime, 0);
                }
                //Keep player on surface
                else
                {
                    // At or above the rest depth, a character not falling faster than 1 is pinned
                    // to the surface line with no vertical speed.
                    if (currentVelocity.y > -1 && !Motor.GroundingStatus.IsStableOnGround)
                    {
                        Motor.SetPosition(new Vector3(transform.position.x, waterSurface.position.y - WaterDepth, transform.position.z), false);
                        currentVelocity = new Vector3(currentVelocity.x, 0, currentVelocity.z);
                    }
                }
            }
                else if (state == States.Normal)
                {
                    // On stable ground velocity is redirected along the slope, then eased toward
                    // the input target.
                    if (Motor.GroundingStatus.IsStableOnGround)
                    {


                        // Keeps the speed but turns its direction to follow the ground, so
                        // crossing a slope change does not lose speed.
                        currentVelocity = Motor.GetDirectionTangentToSurface(currentVelocity, Motor.GroundingStatus.GroundNormal) * currentVelocity.magnitude;
                        Vector3 inputRight = Vector3.Cross(_moveInputVector, Motor.CharacterUp);
                        targetMovementVelocity = Vector3.Cross(Motor.GroundingStatus.GroundNormal, inputRight).normalized * _moveInputVector.magnitude * MaxStableMoveSpeed;
                        // With sharpness 15 at 60 frames per second, 1 - exp(-0.25) is about 0.22,
                        // so each frame closes about a fifth of the gap to the target.
                        currentVelocity = Vector3.Lerp(currentVelocity, targetMovementVelocity, 1f - Mathf.Exp(-StableMovementSharpness * deltaTime));

                        // Touching stable ground allows a new wall slide.
                        stoppedPrewalljump = false;

                    }


                    else
                    {
                        // In the air only the part of the difference across gravity is applied, so
                        // steering never changes vertical speed.
                        if (_moveInputVector.sqrMagnitude > 0f)
                        {
                            targetMovementVelocity = _moveInputVector * MaxAirMoveSpeed;
                            if (Motor.GroundingStatus.FoundAnyGround)
                            {
                                Vector3 perpenticularObstructionNormal = Vector3.Cross(Vector3.Cross(Motor.CharacterUp, Motor.GroundingStatus.GroundNormal), Motor.CharacterUp).normalized;
                                targetMovementVelocity = Vector3.ProjectOnPlane(targetMovementVelocity, perpenticularObstructionNormal);
                            }

                            // If the ground under the character is too steep to stand on, the
                            // target above has lost its component along that slope's horizontal
                            // normal, so input cannot push into the slope.
                            Vector3 velocityDiff = Vector3.ProjectOnPlane((targetMovementVelocity - currentVelocity), Gravity);
                            currentVelocity += velocityDiff * AirAccelerationSpeed * deltaTime;

                        }


                        // Drag
                        currentVelocity *= (1f / (1f + (Drag * deltaTime)));
                    }

                }

            


            //Normal jumping

            _jumpedThisFrame = false;

            // Branch order sets the priority: a wall jump beats the dive hop, the ledge, the
            // climb, the ground jump and the swim jump.
            _timeSinceJumpRequested += deltaTime;
            if (_jumpRequested)
            {
                // A wall jump fires during a wall slide or within the release window after it,
                // except while climbing.
                if (state != States.Climbing && (state == States.PreWalljump || (PrewalljumpReleaseTimer < PrewalljumpReleaseDuration)))
                {
                    playerAnimationManager.DoFlip(1, 5, false);
                    currentVelocity = ReturnJump(currentVelocity, WallUpwardsJumpSpeed);
    
                    // With WallJumpSpeed 5 and WallUpwardsJumpSpeed 5, vertical speed becomes 5 +
                    // 2.5 = 7.5 and 5 is added away from the wall.
                    currentVelocity += (_wallNormal.normalized * WallJumpSpeed + (transform.up * WallJumpSpeed/2.0f));
                    state = States.WallJumping;
                    _wallJumpTimer = WallJumpMoveBlockDuration;

                    GameObject sfx = Instantiate(audioOneShot);
                    sfx.transform.position = transform.position;
                    sfx.GetComponent<scrAudioOneShot>().setup(wallJumpSounds, wallJumpSoundVolume, Random.Range(0.5f, 1.5f));

                    rumbleManager.ExecuteRumble(rumbleShake);

                    // Pushing the timer past the window end closes it, so one wall slide gives one
                    // wall jump.
                    PrewalljumpReleaseTimer = PrewalljumpReleaseDuration + 1;
                    stoppedPrewalljump = false;
                }
                else if (state == States.Diving && Motor.GroundingStatus.IsStableOnGround)
                {
                    // A grounded dive turns into a short hop that ends the dive.
                    currentVelocity = ReturnDiveCancelHop(currentVelocity);
                }

                else if (state == States.LedgeHanging)
                {
                    // Jumping off a ledge adds 5 on top of JumpSpeed, so the default gives an
                    // upward speed of 15.
                    currentVelocity = ReturnJump(currentVelocity, JumpSpeed) + new Vector3(0, 5, 0);
                    state = States.Normal;

                    GameObject sfx = Instantiate(audioOneShot);
                    sfx.transform.position = transform.position;
                    sfx.GetComponent<scrAudioOneShot>().setup(RecoverSounds, recoverSoundVolume, Random.Range(0.8f, 1.8f));
                }
                else if (state == States.Climbing)
                {
                    currentVelocity = ReturnJump(currentVelocity, JumpSpeed);
                    state = States.Normal;

                    GameObject sfx = Instantiate(audioOneShot);
                    sfx.transform.position = transform.position;
                    sfx.GetComponent<scrAudioOneShot>().setup(RecoverSounds, recoverSoundVolume, Random.Range(0.8f, 1.8f));
                }
                //Normal jump
                else if (state == States.Normal && (!_jumpConsumed) && ((AllowJumpingWhenSliding ? Motor.GroundingStatus.FoundAnyGround : Motor.GroundingStatus.IsStableOnGround) || _timeSinceLastAbleToJump <= JumpPostGroundingGraceTime) || state == States.Sitting)
                
                {
                    // Reached in Normal when the jump is unspent and the character is on jumpable
                    // ground or within the post-grounding grace time; a Sitting state reaches it
                    // without any of those checks.
                    state = States.Normal;
                    currentVelocity = ReturnJump(currentVelocity, JumpSpeed);
                    newFootstep = audioFootstep.Instantiate(); // setup footstep
                    newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), 1,transform.position,0);
                    //footstep after one frame so the footstep isnt directionless and doubled
                    newFootstep = audioFootstep.Instantiate();
                    newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), 1, transform.position, 0.02f + Random.Range(0f, 0.08f));
                }
                else if (state == States.Swimming)
                {
                    state = States.Normal;
                    // Jumping out of water leaves swimming with WaterJumpSpeed.
                    currentVelocity = ReturnJump(currentVelocity, WaterJumpSpeed);
                }

                // Every jump helper clears _jumpRequested, so the event fires only when one of the
                // branches above actually jumped.
                if (!_jumpRequested)
                {
                    eventJump.Invoke();
                }

            }
            else if (scrGameSaveManager.instance != null && scrGameSaveManager.instance.gameData.generalGameData.secretMove)
            {

    

                // Holding jump counts up; the first second counts anywhere, after that only on
                // stable ground, so the wind-up pauses in the air.
                if (_jumpHeld)
                {
                    // Below one second nothing else happens, which keeps a normal held jump from
                    // starting the wind-up.
                    if (secretMoveTimer < 1)
                    {
                        secretMoveTimer += Time.deltaTime;
                    }
                    else if (Motor.GroundingStatus.IsStableOnGround)
                    {
                        secretMoveTimer += Time.deltaTime;
                        
                        if (!SMplayedWindupSound)
                        {
                            GameObject sfx = Instantiate(audioOneShot);
                            sfx.transform.position = transform.position;
                            sfx.GetComponent<scrAudioOneShot>().setup(secretMoveWindupSounds, 0.5f, 1);
                            SMplayedWindupSound = true;
                            scrAppleDisplayer.show = true;
                            
                            
                        }

                        // With secretMoveWaitTime 2 the move is ready after 3 seconds of holding;
                        // the ready sound plays once if enough apples are owned, otherwise the
                        // apple display is shown.
                        if (secretMoveTimer >= secretMoveWaitTime +1)
                        {
                            if (scrGameSaveManager.instance.gameData.generalGameData.appleAmount >= secretMoveCost)
                            {
                                if (!SMplayedReadySound)
                                {
                                    GameObject sfx2 = Instantiate(audioOneShot);
                                    sfx2.transform.position = transform.position;
                                    sfx2.GetComponent<scrAudioOneShot>().setup(secretMoveReadySounds, 0.25f, 1);
                                    SMplayedReadySound = true;
                                }


                            }
                            else
                            {
                                scrAppleDisplayer.show = true;
                                
                            }
                            

                        }

                    }



                }
                else
                {

                    

                    //Jump Check
                    if (secretMoveTimer >= secretMoveWaitTime +1)
                    {


                        // The move is decided on the first frame the button is up after a full
                        // wind-up; the timer is then cleared below, so the check runs only once
                        // per hold.
                        if (scrGameSaveManager.instance.gameData.generalGameData.appleAmount >= secretMoveCost)
                        {

                            secretMoveTimer = 0;
                            scrGameSaveManager.instance.gameData.generalGameData.appleAmount -= secretMoveCost;
                            scrAppleDisplayer.show = true;

                            state = States.Normal;

                            // Spending secretMoveCost apples replaces vertical speed with
                            // secretMoveForce (50 by default) and keeps horizontal speed.
                            currentVelocity = new Vector3(currentVelocity.x, secretMoveForce, currentVelocity.z);
                            squisher.Stretch();

                            // Footstep
                            newFootstep = audioFootstep.Instantiate(); // setup footstep
                            newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), 1, transform.position, 0);
                            //footstep after one frame so the footstep isnt directionless and doubled
                            newFootstep = audioFootstep.Instantiate();
                            newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), 1, transform.position, 0.02f + Random.Range(0f, 0.08f));

                            //Particles
                            secretMoveParticles.Play();
                            secretMoveParticles2.Play();
                            // One apple particle is emitted per apple spent.
                            appleParticles.Emit(secretMoveCost);

                            //Sounds

                            GameObject sfx = Instantiate(audioOneShot);
                            sfx.transform.position = transform.position;
                            sfx.GetComponent<scrAudioOneShot>().setup(secretMoveSounds, 0.5f, 1);

                            rumbleManager.ExecuteRumble(rumbleShake);

                            SMplayedReadySound = false;
                            SMplayedWindupSound = false;

                        }
                        else
                        {
                            //Fail
                            secretMoveTimer = 0;
                            SMplayedReadySound = false;
                            SMplayedWindupSound = false;
                            scrAppleDisplayer.show = true;
                            GameObject sfx = Instantiate(audioOneShot);
                            sfx.transform.position = transform.position;
                            sfx.GetComponent<scrAudioOneShot>().setup(secretMoveNoSounds, 0.5f, 1);
                            scrAppleDisplayer.shake = true;
                        }



                    }



                    // Any release clears the wind-up, and its one-time sounds can play again on
                    // the next hold.
                    secretMoveTimer = 0;
                    SMplayedReadySound = false;
                    SMplayedWindupSound = false;
                    if (state == States.SecretMove)
                    {
                        state = States.Normal;
                    }

                }

                // Runs for every frame without a held button, including frames where the jump
                // branch above ran.
                if (!_jumpHeld)
                {
                    secretMoveTimer = 0;
                    if (state == States.SecretMove)
                    {
                        state = States.Normal;
                    }
                }
            }

            //Wall climbing
            if (_wallclimbRequested && !Motor.GroundingStatus.IsStableOnGround)
            {
                // A dive hitting an unstable surface in the air turns into a straight climb up at
                // JumpSpeed; if the character is grounded the request waits for the next airborne
                // frame.
                state = States.Normal;
                currentVelocity = ReturnJump(currentVelocity, JumpSpeed);

                //Remove forward or back velocity to prevent velocity stacking
                currentVelocity = new Vector3(0, currentVelocity.y, 0);

                GameObject sfx = Instantiate(audioOneShot);
                sfx.transform.position = transform.position;
                sfx.GetComponent<scrAudioOneShot>().setup(wallClimbSounds, wallClimbSoundVolume, 1);

                rumbleManager.ExecuteRumble(rumbleLightBurst);

                playerAnimationManager.DoWobble(8, 30,0.25f);
                squisher.Stretch();

                _wallclimbRequested = false;
            }


           
            // Prew all jump
            if (Physics.Raycast(transform.position + new Vector3(0,2,0), direction, out RaycastHit hit, 1.5f))
            {
                // A wall slide starts only for an airborne Normal character not blocked by
                // stoppedPrewalljump, with a non-climbable front and a wall within 1.5 units ahead
                // at chest height.
                if (trigFrontMid.SearchTag("Climbable")==null && !Motor.GroundingStatus.IsStableOnGround && state == States.Normal && !stoppedPrewalljump)
                {
                    // Needs more than half-stick input, a usable dive or a falling character, and
                    // a wall normal between 70 and 110 degrees from up; alternatively, the
                    // wall-jump timer being past its first 0.1 s is enough.
                    if (new Vector3(_moveInputVector.x, 0, _moveInputVector.z).magnitude > 0.5 && (!_diveConsumed || currentVelocity.y < 0) && state!= States.Climbing && state != States.LedgeHanging && Vector3.Angle(hit.normal,transform.up) <110 && Vector3.Angle(hit.normal, transform.up)>70|| (_wallJumpTimer >0 && _wallJumpTimer < (WallJumpMoveBlockDuration - 0.1f)))
                    {
                        _wallNormal = hit.normal;
                        // With the Z axis locked the wall normal is still recorded but no slide
                        // starts.
                        if (!lockedZAxis)
                        {
                            state = States.PreWalljump;
                        }
                    }


                }
            }

            // Reset here; OnMovementHit sets it again during the motor's move.
            isColliding = false;

            //Pre Wall jumping
            if (state == States.PreWalljump)
                {
                    // The slide rumble starts from the second slide frame, once the timer has
                    // dropped below 1, and is not restarted while it runs.
                    if (rumbleManager.rumbleType != rumbleSlide)
                    {
                        if (PrewalljumpSlideTimer < 1)
                        {
                            rumbleManager.ExecuteRumble(rumbleSlide);
                        }

                    }

                    // Falls by 2 per second, so a slide lasts half a second before its push
                    // reaches zero.
                    PrewalljumpSlideTimer -= Time.deltaTime * 2;
                    PrewalljumpSlideTimer = Mathf.Clamp(PrewalljumpSlideTimer, 0, 1);



                    direction = _wallNormal;
                    directionObject.transform.LookAt(directionObject.transform.position + direction);

                    // Velocity is rebuilt each frame: with PrewalljumpUpslideForce 5, entry gives
                    // 5 up and 8 into the wall; at timer 0.5 it is 2.5 up and 4 into the wall.
                    currentVelocity = ((transform.up * PrewalljumpUpslideForce) - (_wallNormal * 8)) *PrewalljumpSlideTimer;

                    // Holding the release timer at zero keeps the wall-jump window open for
                    // PrewalljumpReleaseDuration after the slide ends.
                    PrewalljumpReleaseTimer = 0;

            

                    // Casts back toward the wall for 2 units; if the wall is gone the slide ends
                    // in a normal jump facing where the wall was.
                    if (!Physics.Raycast(transform.position + new Vector3(0, 2, 0), -direction, out RaycastHit hit2, 2f))
                    {
                          //Darn it, Wall jump no longer works

                          state = States.Normal;
                          direction = -_wallNormal;
                          directionObject.transform.LookAt(directionObject.transform.position + direction);

                          currentVelocity = ReturnJump(currentVelocity, JumpSpeed);

                          //setup footstep
                          newFootstep = audioFootstep.Instantiate();
                          newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), 1, transform.position,0);
                          //footstep after one frame so the footstep isnt directionless and doubled
                    newFootstep = audioFootstep.Instantiate();
                    newFootstep.GetComponent<scrAudioFootstep>().setup(GetGroundTag(), 1, transform.position, 0.02f + Random.Range(0f, 0.08f));
                }

                    
                    //give up if the player stops walking
                    if (new Vector3(_moveInputVector.x, 0, _moveInputVector.z).magnitude < 0.1f)
                    {
                    // With no input the slide stops sideways motion and keeps at most 80 percent
                    // of upward speed, never moving down.
                    currentVelocity = new Vector3(0,Mathf.Max(0,currentVelocity.y * 0.8f),0);
                    }
                    // Pushing away from the wall within 45 degrees of the facing drops the slide
                    // and blocks a new one until ground or a dive.
                    if (new Vector3(_moveInputVector.x, 0, _moveInputVector.z).magnitude > 0.5f && Vector3.Angle(new Vector3(_moveInputVector.x, 0, _moveInputVector.z),direction) < 45)
                    {
                        state = States.Normal;
                        stoppedPrewalljump = true;
                        

                        

                    }

                    // Dust and slide sound follow the fading slide timer, so both die out as the
                    // push weakens.
                    if (PrewalljumpSlideTimer > 0)
                    {
                        dustParticleTimer += Time.deltaTime * 100;
                        if (dustParticleTimer > 5)
                        {
                            dustParticleMid.Emit(1);
                            dustParticleTimer = 0;
                        }

                        //Sound slide
                        audioSlide.volume += (PrewalljumpSlideTimer);
                        // Also caps slide volume at half the timer, through the clamp near the end
                        // of this method.
                        audioSlideVelocity = PrewalljumpSlideTimer/2;

                    }
                }
                else
                {
                    // Outside a slide the timer waits at 1, so every slide starts at full push.
                    PrewalljumpSlideTimer = 1;
                }

            

        
            //Jump Release

            if (_jumpReleased)
            {

                // Cuts only a rising jump: with jumpReleaseDamping 2 an upward speed of 12 becomes
                // 6; if the character is falling the flag is left for SetInputs to clear.
                if (currentVelocity.y>0)
                {
                    currentVelocity = new Vector3(currentVelocity.x, currentVelocity.y / jumpReleaseDamping, currentVelocity.z);
                    _jumpReleased = false;
                }
                
            }
            

            //Dive requested
            if (_diveRequested)
            {
                //Reset diving move
                if (state != States.backToDaisy)
                {
                    // An unspent dive works from any state except the flight back; a spent one
                    // only restarts when it is grounded and still diving.
                    if (!_diveConsumed)
                    {
                        //Pull towards inputs direction after wall jumping
                        if (_wallJumpTimer > 0)
                        {
                            // After a wall jump the dive goes where the stick points instead of
                            // the old facing.
                            direction = Vector3.Normalize(new Vector3(_moveInputVector.x, 0, _moveInputVector.z));
                            directionObject.transform.LookAt(directionObject.transform.position + direction);
                        }
                        

                        //Get velocity for release jump
                        Vector3 oldVelocity = currentVelocity;

                        // On steep ground the lift follows the slope normal; otherwise it is
                        // straight up.
                        Vector3 effectiveGroundNormal = Motor.CharacterUp;
                        if (Motor.GroundingStatus.FoundAnyGround && !Motor.GroundingStatus.IsStableOnGround)
                        {
                            effectiveGroundNormal = Motor.GroundingStatus.GroundNormal;
                        }


                        //Release
                        Motor.ForceUnground();
                        // Vertical speed is replaced by DiveUpwardsSpeed and all horizontal speed
                        // is dropped; with 10 and DiveSpeed 15 an air dive leaves at 10 up and 15
                        // along the facing.
                        currentVelocity += (effectiveGroundNormal * DiveUpwardsSpeed) - Vector3.Project(currentVelocity, Motor.CharacterUp);
                        currentVelocity = new Vector3(0, currentVelocity.y, 0);


                        // The dive kind depends on the state before the dive: a water dive halves
                        // the lift to 5, a slow ground dive cuts it to a third, about 3.3.
                        if (state == States.Swimming)
                        {
                            //water Dive
                            currentVelocity = currentVelocity/2;
                            currentVelocity += direction * DiveSpeed;
                        }
                        else if (state == States.Climbing || state == States.LedgeHanging)
                        {
                            //climbing Dive
                            direction = -direction;
                            // Diving off a climb or ledge reverses the facing so the dive goes
                            // away from the wall.
                            directionObject.transform.LookAt(directionObject.transform.position + direction);
                            currentVelocity += direction * DiveSpeed;
                        }
                        else if (Motor.GroundingStatus.IsStableOnGround && oldVelocity.magnitude < 2)
                        {
                            //ground Dive
                            currentVelocity = new Vector3(0, currentVelocity.y/3, 0);
                            currentVelocity += direction * DiveSpeed;
                        }
                        else
                        {
                            //air Dive
                            currentVelocity += direction * DiveSpeed;
                        }


                        

                        // Every dive restarts the slide braking from full speed.
                        DiveVelocityMultiplier = 1;
                        _diveConsumed = true;
                        state = States.Diving;
                        dustParticleMid.Emit(8);

                        GameObject sfx = Instantiate(audioOneShot);
                        sfx.transform.position = transform.position;
                        sfx.GetComponent<scrAudioOneShot>().setup(diveSounds, diveSoundVolume, Random.Range(0.5f, 1.5f));

                        squisher.Squish();

                        _diveRequested = false;

                        stoppedPrewalljump = false;

                    }
                    else if (Motor.GroundingStatus.IsStableOnGround && state == States.Diving)
                    {
                        //reset Dive on the ground

                        Vector3 effectiveGroundNormal = Motor.CharacterUp;
                        if (Motor.GroundingStatus.FoundAnyGround && !Motor.GroundingStatus.IsStableOnGround)
                        {
                            effectiveGroundNormal = Motor.GroundingStatus.GroundNormal;
                        }


                        //Release
                        Motor.ForceUnground();
                        // Stable ground is required to reach this branch, so the normal is
                        // CharacterUp and the lift is DiveUpwardsSpeed/1.5, about 6.7 with the
                        // default 10.
                        currentVelocity += (effectiveGroundNormal * DiveUpwardsSpeed/1.5f) - Vector3.Project(currentVelocity, Motor.CharacterUp);
                        currentVelocity = new Vector3(0, currentVelocity.y, 0);
                        currentVelocity += (direction) * DiveSpeed *1;
                        DiveVelocityMultiplier = 1;
                        _diveConsumed = true;
                        state = States.Diving;
                        dustParticleMid.Emit(8);
                        GameObject sfx = Instantiate(audioOneShot);
                        sfx.transform.position = transform.position;
                        sfx.GetComponent<scrAudioOneShot>().setup(diveSounds, diveSoundVolume, Random.Range(0.5f, 1.5f));

                        squisher.Squish();

                        _diveRequested = false;
                        
                    }




                    // _diveRequested is only cleared by the two dive branches above, so the event
                    // marks an actual dive.
                    if (!_diveRequested)
                    {
                        eventJump.Invoke();
                    }
                    
                   
                }
            }


            //Make player sit
            if (state == States.Sitting)
            {
                // The zero velocity is applied through the request step at the end, after
                // everything else this frame.
                requestNewVelocity(new Vector3(0, 0, 0)); 
                // Standing up uses the copy taken before input blocking, so a strong stick push
                // leaves sitting even while movement input is blocked.
                if (moveInputVectorCopy.magnitude > 0.5f)
                {
                    state = States.Normal;
                }
            }

            //LedgeHanging Action reset
            if (state == States.LedgeHanging)
            {
            
                // Each hang frame keeps the character still, makes a dive available and blocks
                // wall slides after letting go.
                currentVelocity = Vector3.zero;
                _diveConsumed = false;
                stoppedPrewalljump = true;

            }

            //Hurt Requested
            if (_hurtRequested)
            {
                // Damage only knocks the character back while diving or already hurt; in any other
                // state the request is dropped.
                if (state == States.Diving || state == States.Hurt)
                {
                    //Push player

                    
                    currentVelocity = ReturnHurtMovement(currentVelocity);

                    state = States.Hurt;
                    Motor.ForceUnground();

                    GameObject sfx = Instantiate(audioOneShot);
                    sfx.transform.position = transform.position;
                    sfx.GetComponent<scrAudioOneShot>().setup(hurtSounds, hurtSoundVolume, Random.Range(0.5f, 1.5f));

                    rumbleManager.ExecuteRumble(rumbleBoing);
                }
                _hurtRequested = false;
            }
            // Hurt normally ends on ground in AfterCharacterUpdate; this timer ends it after 5
            // seconds regardless.
            if (state == States.Hurt)
            {
                hurtSafetyTimer += deltaTime;
                if (hurtSafetyTimer > 5)
                {
                    state = States.Normal;
                }
            }
            else
            {
                hurtSafetyTimer = 0;
            }

            if (state == States.backToDaisy)
            {
                currentVelocity = new Vector3(0, 0, 0);


                // The flight aims 2 units above currentDaisy, or above the spawn point when it is
                // null.
                Vector3 endPosition = startPos;
                if (currentDaisy!=null)
                {
                    endPosition = currentDaisy.transform.position;
                }

                // Straight-line motion plus an arc from the curve scaled by 5: at timer 0.5 it is
                // halfway along the line, raised by 5 times the curve value at 0.5.
                Vector3 newPosition =  Vector3.Lerp(backToDaisyStartPos, endPosition + new Vector3(0, 2, 0), backToDaisyTimer);
                newPosition += new Vector3(0, backToDaisyCurve.Evaluate(backToDaisyTimer) * 5, 0);
                Motor.SetPositionAndRotation(newPosition, Motor.GetState().Rotation, false);

                backToDaisyTimer += Time.deltaTime;

                if (backToDaisyTimer >= 1)
                {
                    state = States.Normal;
                }
            }

      
            // Slide volume always falls by 4 per second, then is clamped between 0 and the smaller
            // of the slide-speed cap and audioSlideVolume; sliding must keep raising it to be
            // heard.
            audioSlide.volume -= (deltaTime * 4);
            audioSlide.volume = Mathf.Clamp(audioSlide.volume, 0, Mathf.Min(audioSlideVelocity, audioSlideVolume));

            
            //Request external motion
            readCurrentVelocity = currentVelocity;
            
            // The requests run in a fixed order: set velocity, add velocity, set vertical
            // velocity, move; the saved velocity above is taken before them, so GetCurrentVelocity
            // reports the controller's own result.
            if (_newVelocityRequested)
            {
                _newVelocityRequested = false;
                currentVelocity = newVelocityRequest;
            }
            if (_addVelocityRequested)
            {
                _addVelocityRequested = false;
                currentVelocity = currentVelocity + addVelocityRequest;
            }

            if (_newVerticalVelocityRequested)
            {
                _newVerticalVelocityRequested = false;
                currentVelocity = new Vector3(currentVelocity.x, newVerticalVelocityRequest, currentVelocity.z);
            }
            // Position requests move the motor directly and keep the current rotation.
            if (_newPositionRequested)
            {
                _newPositionRequested = false;
                Motor.SetPositionAndRotation(newPositionRequest, Motor.GetState().Rotation, false);


            }


            //blocking movement
            if (blockMovement)
            {
                // blockMovement wins over every state and request, including a requested velocity.
                currentVelocity = new Vector3(0, 0, 0);
            }

            //misc Z Axis lock
            if (lockedZAxis)
            {
                // With the lock on, depth speed is removed after all other steps.
                currentVelocity = new Vector3(currentVelocity.x,currentVelocity.y,0);
            }

            Vector3 prePosition = Motor.InterpolatedPosition;

            // Uses the interpolated position, so a character already below the level bottom is
            // lifted onto it.
            if (prePosition.y <= levelBottom.position.y)
            {
                Motor.SetPositionAndRotation(new Vector3(prePosition.x,levelBottom.position.y,prePosition.z), Motor.GetState().Rotation, false);
            }
        }

        /// <summary>
        /// Spawns a splash at the character, scaled by the last saved vertical speed, unless input
        /// is blocked.
        /// </summary>
        public void SfxSplash()
        {
            if (!blockMovementInput)
            {
                GameObject sfx = sfxSplash.Instantiate();
                sfx.GetComponent<scrSplashAnimator>().Activate();
                sfx.transform.position = transform.position;
                // Strength is the absolute vertical speed over 10, so falling at 30 gives 3.
                sfx.GetComponent<scrSplashAnimator>().intencity = System.Math.Abs(readCurrentVelocity.y / 10);

                rumbleManager.ExecuteRumble(rumbleSplash);
            }
            

        }


        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called after the character has finished its movement update
        /// </summary>
        public override void AfterCharacterUpdate(float deltaTime)
        {
           

            // Handle jumping pre-ground grace period
            if (_jumpRequested && _timeSinceJumpRequested > JumpPreGroundingGraceTime)
            {
                // A buffered press older than JumpPreGroundingGraceTime is dropped; a press made
                // 0.05 s before landing still jumps if the grace time is 0.1.
                _jumpRequested = false;
                
            }

            // The same ground test as the normal jump: any ground when sliding jumps are allowed,
            // stable ground otherwise.
            if (AllowJumpingWhenSliding ? Motor.GroundingStatus.FoundAnyGround : Motor.GroundingStatus.IsStableOnGround)
            {
                // If we're on a ground surface, reset jumping values
                if (!_jumpedThisFrame)
                {
                    // A jump started this frame keeps its consumed flag even though ground is
                    // still reported.
                    _jumpConsumed = false;
                    
                }
                // Touching ground also makes a dive available unless the character is mid-dive,
                // and ends a Hurt state.
                _timeSinceLastAbleToJump = 0f;
                //Reset dive
                if (state != States.Diving)
                    _diveConsumed = false;

                //Reset hurt
                if (state == States.Hurt)
                {
                    state = MyCharacterController.States.Normal;
                }

            }

            else
            {
                // Keep track of time since we were last able to jump (for grace period)

                _timeSinceLastAbleToJump += deltaTime;
            }
                 
            // Publishes the position after the motor has moved the character.
            position = transform.position;

        }

        /// <summary>
        /// Colliders tagged "nonCollider" are ignored by the motor; all others block.
        /// </summary>
        public override bool IsColliderValidForCollisions(Collider coll)
        {
            if (coll.CompareTag("nonCollider"))
            {
                return false;
            }


            return true;
        }

        public override void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
        {
           
        }

        public override void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
        {
            // Set during the motor's move, after UpdateVelocity has reset it for this frame.
            isColliding = true;

            // A dive that hits an unstable surface in the air asks for a wall climb, unless the
            // surface is tagged "Climbable".
            if (!Motor.GroundingStatus.IsStableOnGround && !hitStabilityReport.IsStable && state == States.Diving && !hitCollider.tag.Equals("Climbable"))
            {
                _wallclimbRequested = true;
            }
        }

        public override void PostGroundingUpdate(float deltaTime)
        {
       
        }

        public void AddVelocity(Vector3 velocity)
        {
          
        }

        public override void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport)
        {
            //Ledgehanging is detected via a trigger
        }
        //reusable code functions
        public Vector3 ReturnJump(Vector3 currentVelocity, float JumpSpeed)
        {
            // Start by canceling out the velocity normal to the provided surface normal
            Vector3 effectiveGroundNormal = Motor.CharacterUp;
            if (Motor.GroundingStatus.FoundAnyGround && !Motor.GroundingStatus.IsStableOnGround)
            {
                effectiveGroundNormal = Motor.GroundingStatus.GroundNormal;
            }


            // Each jump helper also stretches the squisher, releases the ground and marks the jump
            // as spent, so any caller counts as having jumped.
            squisher.Stretch();

            // Then, unstick the player from the ground
            Motor.ForceUnground();

            // The vertical part of velocity is replaced by the jump: (3, -8, 0) with JumpSpeed 10
            // on flat ground becomes (3, 10, 0); on a steep slope the slope normal adds a push
            // away from it.
            currentVelocity += (effectiveGroundNormal * JumpSpeed) - Vector3.Project(currentVelocity, Motor.CharacterUp);

            //stop jump lag in low frames
            _jumpRequested = false;
            // Remember this so we can handle gravity differently this frame
            _jumpConsumed = true;
            // Flagged so AfterCharacterUpdate does not clear _jumpConsumed while ground is still
            // detected.
            _jumpedThisFrame = true;

            return currentVelocity;
        }

        /// <summary>
        /// Ends a grounded dive with a small hop: lift at DiveCancelHopSpeed, horizontal speed
        /// divided by DiveCancelVelocityDamp, and the state set back to Normal.
        /// </summary>
        public Vector3 ReturnDiveCancelHop(Vector3 currentVelocity)
        {
            // Start by canceling out the velocity normal to the provided surface normal
            Vector3 effectiveGroundNormal = Motor.CharacterUp;
            if (Motor.GroundingStatus.FoundAnyGround && !Motor.GroundingStatus.IsStableOnGround)
            {
                effectiveGroundNormal = Motor.GroundingStatus.GroundNormal;
            }


            squisher.Stretch();

            // Then, unstick the player from the ground
            Motor.ForceUnground();

            currentVelocity += (effectiveGroundNormal * DiveCancelHopSpeed) - Vector3.Project(currentVelocity, Motor.CharacterUp);
            // With DiveCancelVelocityDamp 2 a slide of 16 leaves the hop at 8 horizontally.
            currentVelocity = new Vector3(currentVelocity.x / DiveCancelVelocityDamp, currentVelocity.y, currentVelocity.z / DiveCancelVelocityDamp);

            //stop jump lag in low frames
            _jumpRequested = false;
            // Remember this so we can handle gravity differently this frame
            _jumpConsumed = true;
            _jumpedThisFrame = true;

            state = States.Normal;


            return currentVelocity;
        }

        /// <summary>
        /// Builds the damage knockback: lift at HurtUpwardsJumpSpeed, horizontal speed divided by
        /// DiveCancelVelocityDamp, then a push of HurtJumpSpeed opposite the facing.
        /// </summary>
        public Vector3 ReturnHurtMovement(Vector3 currentVelocity)
        {
            // Start by canceling out the velocity normal to the provided surface normal
            Vector3 effectiveGroundNormal = Motor.CharacterUp;
            if (Motor.GroundingStatus.FoundAnyGround && !Motor.GroundingStatus.IsStableOnGround)
            {
                effectiveGroundNormal = Motor.GroundingStatus.GroundNormal;
            }


            squisher.Stretch();

            // Then, unstick the player from the ground
            Motor.ForceUnground();

            currentVelocity += (effectiveGroundNormal * HurtUpwardsJumpSpeed) - Vector3.Project(currentVelocity, Motor.CharacterUp);
            currentVelocity = new Vector3(currentVelocity.x / DiveCancelVelocityDamp, currentVelocity.y, currentVelocity.z / DiveCancelVelocityDamp);


            // Pushes against the facing, so a character hit while diving forward is thrown back
            // the way it came.
            currentVelocity += ((-direction) * HurtJumpSpeed);

            //stop jump lag in low frames
            _jumpRequested = false;
            // Remember this so we can handle gravity differently this frame
            _jumpConsumed = true;
            _jumpedThisFrame = true;

            return currentVelocity;
        }

        /// <summary>
        /// Returns the one-shot override when set, otherwise "groundWater" while standing in water,
        /// the ground collider's tag on stable ground, or "none" in the air.
        /// </summary>
        public string GetGroundTag()
        {
            if (overrideGroundTag == "")
            {
                if (Motor.GroundingStatus.IsStableOnGround)
                {
                    if (isTouchingWater)
                    {
                        return "groundWater";
                    }
                    return Motor.GroundingStatus.GroundCollider.gameObject.tag;
                }
                else
                {
                    return "none";
                }
            }
            else
            {
                // The override is cleared on read, so only one caller gets it.
                string returnString = overrideGroundTag;
                overrideGroundTag = "";
                return returnString;
            }


        }
        //Requestings

        public void requestNewVelocity(Vector3 newVelocity)
        {
            newVelocityRequest = newVelocity;
            _newVelocityRequested = true;
        }
        /// <summary>
        /// Each request only stores the value and raises a flag; a second call before the next
        /// UpdateVelocity replaces the first value instead of adding to it.
        /// </summary>
        public void requestNewPosition(Vector3 newPosition)
        {
            newPositionRequest = newPosition;
            _newPositionRequested = true;
        }
        public void requestAddVelocity(Vector3 addVelocity)
        {
            addVelocityRequest = addVelocity;
            _addVelocityRequested = true;
        }

        public void requestNewVerticalVelocity(float newVerticalVelocity)
        {
            newVerticalVelocityRequest = newVerticalVelocity;
            _newVerticalVelocityRequested = true;
        }

        /// <summary>
        /// Used only if the state is Normal or Swimming on the next UpdateVelocity; only its
        /// horizontal part sets the facing.
        /// </summary>
        public void requestNewDirection(Vector3 newDirection)
        {
            newDirectionRequest = newDirection;
            _newDirectionRequested = true;
        }

        /// <summary>
        /// Starts a climb only when not climbing, on ground, falling, wall sliding, swimming or
        /// diving, and facing the climbable; while already climbing it just switches to the new
        /// climbable.
        /// </summary>
        public void requestClimb(Transform ClimbableTransform)
        {
            if (state != States.Climbing)
            {
                if (Motor.GroundingStatus.IsStableOnGround || GetCurrentVelocity().y < 0 || state == States.PreWalljump || state == States.Swimming || state == States.Diving)
                {
                    // The dot uses the unnormalized offset, so a climbable 1 unit straight ahead
                    // gives 1 and passes, while one beside or behind the character fails unless it
                    // is wall sliding.
                    if (Vector3.Dot(directionObject.transform.forward, ClimbableTransform.position - transform.position) > 0.2f || state == States.PreWalljump)

                    {
                        Motor.ForceUnground();
                        myClimbableTransform = ClimbableTransform;

                        _climbRequested = true;

                    }
                }
            }
            // Also runs right after the branch above, but only matters during a climb, so adjacent
            // climbables hand over without a new start.
            if (state == States.Climbing)
            {
                myClimbableTransform = ClimbableTransform;

            }

        }

        /// <summary>
        /// Ignored unless climbing; UpdateVelocity ends the climb only if this transform is the one
        /// being climbed.
        /// </summary>
        public void requestClimbStop(Transform ClimbableTransform)
        {
            if (state == States.Climbing)
            {
                myClimbStopTransform = ClimbableTransform;
                _stopClimbRequested = true;
            }
        }

        public bool CheckIfOnGround()
        {
            return Motor.GroundingStatus.IsStableOnGround;
        }

        /// <summary>
        /// Only queues the hit; UpdateVelocity decides whether the current state takes knockback.
        /// </summary>
        public void Hurt()
        {
            _hurtRequested = true;
        }

        /// <summary>
        /// Starts the one-second flight back; a call during the flight is ignored so the start
        /// point and timer are not reset.
        /// </summary>
        public void BackToDaisy()
        {
            if (state != States.backToDaisy)
            {
                state = States.backToDaisy;
                backToDaisyTimer = 0;
                Motor.ForceUnground();

                GameObject sfx = Instantiate(audioOneShot);
                sfx.transform.position = transform.position;
                sfx.GetComponent<scrAudioOneShot>().setup(hurtSounds, hurtSoundVolume, Random.Range(0.5f, 1.5f));
                rumbleManager.ExecuteRumble(rumbleBoing);

                playerAnimationManager.DoFlip(2, 5, false);

                // The flight starts from the motor's transient position, the one it is about to
                // move from.
                backToDaisyStartPos = Motor.TransientPosition;
            }
        }

        public Vector3 GetDirection()
        {
            return direction;
        }

        /// <summary>
        /// Returns the velocity saved before external requests on the last UpdateVelocity, not the
        /// motor's live value.
        /// </summary>
        public Vector3 GetCurrentVelocity()
        {
            return readCurrentVelocity;
        }

        public float GetWallJumpTimer()
        {
            return _wallJumpTimer;
        }

        /// <summary>
        /// Lets other objects restore the dive before the character touches ground.
        /// </summary>
        public void AllowDive()
        {
            _diveConsumed = false;
        }
    }

}
