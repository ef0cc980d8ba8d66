/*
 * Drives a camera-facing sprite character. Each frame it turns the sprite toward the camera. It
 * measures the signed yaw between the look-direction object and the sprite to pick a mirror scale
 * and a back (0) or front (1) texture set. A texture strip is chosen from the controller's state,
 * speed, grounding, the textbox and item pickup. Separate front, back and carry renderers are
 * switched on for hanging, climbing, pre-walljump and carrying. Footstep sounds are spawned on
 * chosen animation frames. Roll effects come from diving, swimming, a flip coroutine and a
 * decaying wobble, and a squish multiplier is eased back to 1. The chosen strip is applied to the
 * main animator at the very end of Update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KinematicCharacterController.Core
{
public class PlayerAnimations : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, so the most recently enabled instance wins.
    /// </summary>
    public static PlayerAnimations instance;

    public MyCharacterController characterController;
    public GameObject lookDirectionObject;

    public scrInstantiable audioFootstep;
    GameObject newFootstep;
    /// <summary>
    /// Frame offset at which the last footstep sound was spawned. A sound fires only when the
    /// animator reaches a new qualifying frame, and the value is reset to -1 once the animation
    /// returns to frame 0.
    /// </summary>
    int lastFrameSoundPlayed;
    int lastFrontFrameSoundPlayed;
    GameObject camera;
    public MeshRenderer meshRenderer;

    public MeshRenderer meshRendererFront;
    public MeshRenderer meshRendererBack;
    public MeshRenderer meshRendererCarry;
    public bool isCarrying;

    [Header("Images - 0: back, 1: front")] 
    public string[] strIdle;
    public string[] strWalk;
    public string[] strRun;
    public string[] strJump;
    public string[] strFall;
    public string[] strDive;
    public string[] strSwim;
    public string[] strHurt;
    public string[] strHang;
    public string[] strGotItem;
    public string[] strClimb;
    public string[] strWallRun;
    public string[] strPreWalljump;
    public string[] strWalljump;
    public string[] strWallclimb;
    public string[] strSit;
    public string[] strInvisible;
    public string[] strSecretMove;
    [Header("Carry - 0: back, 1: front")] 
    public string[] strCarry;
    [Header("Expressions")]public string[] strExpressions;
    [Header("Tricks")]
    [SerializeField] AnimationCurve flipCurve;
    bool isFlipping;

    scrAnimateTextureArray animator;
    scrAnimateTextureArray animatorFront;
    scrAnimateTextureArray animatorBack;
    scrAnimateTextureStrip animatorCarry;
    scrAnimateTextureArray animatorArrayCarry;
    
    /// <summary>
    /// -1 means no expression is shown. A new expression strip is only set when the textbox image
    /// index differs from this.
    /// </summary>
    int expressionIndex = -1;

    Vector3 homeScale;
    Vector3 homePosition;
    Vector3 homeAngle;
    
    float sineTimer;
    /// <summary>
    /// Signed yaw in degrees from the look-direction object to the sprite, in -180..180 as returned
    /// by Mathf.DeltaAngle.
    /// </summary>
    float directionDifference;

    public bool isLookingAtCamera;
    /// <summary>
    /// 0 selects the back image and 1 the front, following the array headers.
    /// </summary>
    int textureListIndex;

    scrTextbox textbox;

    public bool isGettingItem;

    /// <summary>
    /// Air-spin progress from 0 to 1 while a dive has been consumed. Any value above 0 also selects
    /// the Wallclimb texture in the air.
    /// </summary>
    float diveConsumedAngleAdd;

    /// <summary>
    /// Latch that keeps the Walljump texture until the character lands or leaves the Normal and
    /// WallJumping states.
    /// </summary>
    private bool hasWalljumped;
    
    enum PlayerAnimation
    {
        Idle,
        Walk,
        Run,
        Jump,
        Fall,
        Dive,
        Swim,
        Hurt,
        Hang,
        GotItem,
        Climb,
        WallRun,
        PreWalljump,
        Walljump,
        Wallclimb,
        Sit,
        Invisible,
        SecretMove,
        Carry,
        Expressions
    }

    /// <summary>
    /// Static, so it is shared by all instances and filled only once. The first instance to fill it
    /// supplies the arrays that every later instance reads.
    /// </summary>
    private static Dictionary<PlayerAnimation, string[]> _animations = new Dictionary<PlayerAnimation, string[]>();

    void OnEnable()
    {
        instance = this;
    }

    void Start()
    {
        homeScale = transform.localScale;
        homePosition = transform.localPosition;
        homeAngle = transform.eulerAngles;
        animator = GetComponent<scrAnimateTextureArray>();
        animatorFront = meshRendererFront.gameObject.GetComponent<scrAnimateTextureArray>();
        animatorBack = meshRendererBack.gameObject.GetComponent<scrAnimateTextureArray>();
        animatorCarry = meshRendererCarry.gameObject.GetComponent<scrAnimateTextureStrip>();
        animatorArrayCarry = meshRendererCarry.gameObject.GetComponent<scrAnimateTextureArray>();
        camera = GameObject.FindGameObjectWithTag("MainCamera");
        textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();
        characterController.playerAnimationManager = gameObject.GetComponent<PlayerAnimations>();
        meshRenderer = GetComponent<MeshRenderer>();
        audioFootstep = GameObject.FindGameObjectWithTag("instancesFootsteps").GetComponent<scrInstantiable>();
        TryCacheTextureNames();
    }

    private void TryCacheTextureNames()
    {
        // Already filled, possibly by another instance, so it returns without replacing the
        // arrays. The carry strip reads strCarry directly instead, so names set by StartCarry
        // still take effect.
        if (_animations.Count > 0) return;
        
        _animations[PlayerAnimation.Idle] = strIdle;
        _animations[PlayerAnimation.Walk] = strWalk;
        _animations[PlayerAnimation.Run] = strRun;
        _animations[PlayerAnimation.Jump] = strJump;
        _animations[PlayerAnimation.Fall] = strFall;
        _animations[PlayerAnimation.Dive] = strDive;
        _animations[PlayerAnimation.Swim] = strSwim;
        _animations[PlayerAnimation.Hurt] = strHurt;
        _animations[PlayerAnimation.Hang] = strHang;
        _animations[PlayerAnimation.GotItem] = strGotItem;
        _animations[PlayerAnimation.Climb] = strClimb;
        _animations[PlayerAnimation.WallRun] = strWallRun;
        _animations[PlayerAnimation.PreWalljump] = strPreWalljump;
        _animations[PlayerAnimation.Walljump] = strWalljump;
        _animations[PlayerAnimation.Wallclimb] = strWallclimb;
        _animations[PlayerAnimation.Sit] = strSit;
        _animations[PlayerAnimation.Invisible] = strInvisible;
        _animations[PlayerAnimation.SecretMove] = strSecretMove;
        _animations[PlayerAnimation.Carry] = strCarry;
        _animations[PlayerAnimation.Expressions] = strExpressions;
    }

    void Update()
    {
        TryCacheTextureNames();
        
        Transform thisTransform = transform;
        // Measured before this frame's LookAt, so the sprite's yaw here is the camera-facing yaw
        // left by the previous frame. In trailer mode the trailer camera's yaw replaces the look
        // direction.
        directionDifference = Mathf.DeltaAngle(lookDirectionObject.transform.eulerAngles.y, thisTransform.eulerAngles.y);
        if (scrTrailerTools.trailerModeOn && scrTrailerTools.cam.enabled)
        {
            directionDifference = Mathf.DeltaAngle(scrTrailerTools.cam.transform.eulerAngles.y, base.transform.eulerAngles.y);
        }
        thisTransform.LookAt(camera.transform.position);
        // Keeps only yaw, turned half a turn from LookAt. Pitch and roll reset to zero every
        // frame, so each roll effect below starts from zero again.
        thisTransform.eulerAngles = new Vector3(0f, thisTransform.eulerAngles.y - 180f, 0f);
        
        string texture = string.Empty;
        if (textbox.isOn && !textbox.isDying)
        {
            if (expressionIndex != textbox.nikoImageIndex)
            {
                Vector3 angle = thisTransform.eulerAngles;
                // On an expression change the sprite rolls by vertical speed times 1.2, mirrored
                // by scale sign; a vertical speed of -5 with positive scale gives -6 degrees.
                thisTransform.eulerAngles = new Vector3(angle.x, angle.y, characterController.GetCurrentVelocity().y * Mathf.Sign(transform.localScale.x) * 1.2f);
                expressionIndex = textbox.nikoImageIndex;
                animator.SetFrameDuration(0.4f);
                // Clamps the textbox index into the expression list; an index of 7 with 5
                // expressions uses entry 4.
                animator.SetAnimationStrip(_animations[PlayerAnimation.Expressions][Mathf.Clamp(textbox.nikoImageIndex, 0, strExpressions.Length - 1)], false);
            }
            thisTransform.localScale = new Vector3(-homeScale.x, homeScale.y, homeScale.z);
            if (textbox.isOn)
            {
                // Sideways shake whose amplitude grows with the walkaway timer; at a timer of 0.5
                // the offset is sin(20) × 0.05.
                thisTransform.localPosition = homePosition + new Vector3(Mathf.Sin(textbox.walkawayTimer * 40f) * 0.1f * textbox.walkawayTimer, 0f, 0f);
                if (textbox.isDying)
                {
                    thisTransform.localPosition = homePosition;
                }
            }
        }
        else
        {
            expressionIndex = -1;
            // Back home from the walkaway shake once the box is dying or closed.
            thisTransform.localPosition = homePosition;
            // A 2-degree dead zone near 0 and ±180 keeps the previous mirror state. For example,
            // 90 mirrors to -x, -90 restores +x, and 1 leaves the scale unchanged, so the sprite
            // does not flicker.
            if (directionDifference > 2f && directionDifference < 178f)
            {
                thisTransform.localScale = new Vector3(-homeScale.x, homeScale.y, homeScale.z);
            }
            else if (directionDifference < -2f && directionDifference > -178f)
            {
                thisTransform.localScale = new Vector3(homeScale.x, homeScale.y, homeScale.z);
            }

            // Back texture below about 90 degrees and front above. Exactly 90 leaves the previous
            // index.
            if (Mathf.Abs(directionDifference) < 89.9999f)
            {
                isLookingAtCamera = false;
                textureListIndex = 0;
            }
            else if (Mathf.Abs(directionDifference) > 90.0001f)
            {
                isLookingAtCamera = true;
                textureListIndex = 1;
            }
            if (characterController.lockedZAxis)
            {
                isLookingAtCamera = true;
                textureListIndex = 1;
            }

            // While hanging or climbing, the main sprite shows the Invisible strip and the front
            // renderer shows the real animation, set further down.
            if (characterController.state == MyCharacterController.States.LedgeHanging ||
                characterController.state == MyCharacterController.States.Climbing)
            {
                meshRendererFront.gameObject.SetActive(true);
                texture = _animations[PlayerAnimation.Invisible][textureListIndex];
                animator.SetFrameDuration(0.5f);

            }
            else
            {
                meshRendererFront.gameObject.SetActive(false);
            }

            if (characterController.state == MyCharacterController.States.PreWalljump)
            {
                meshRendererBack.gameObject.SetActive(true);
                texture = _animations[PlayerAnimation.Invisible][textureListIndex];
                animator.SetFrameDuration(0.5f);
            }
            else
            {
                meshRendererBack.gameObject.SetActive(false);
                // Outside PreWalljump the back animator is parked on the first Invisible entry.
                animatorBack.SetAnimationStrip(_animations[PlayerAnimation.Invisible][0], false);
            }
            // Full speed including the vertical part, used for thresholds, frame rates and sound
            // levels.
            float velocity = Vector3.Magnitude(characterController.GetCurrentVelocity());
            if (characterController.state  == MyCharacterController.States.Normal)
            {
                if (characterController.Motor.GroundingStatus.IsStableOnGround)
                {
                    // Above 6 runs, above 0.5 walks, otherwise idles. The frame duration is
                    // 1/(speed×2.5): speed 8 gives 0.05 s and speed 2 gives 0.2 s.
                    if (velocity > 6f)
                    {
                        texture = _animations[PlayerAnimation.Run][textureListIndex];
                        animator.SetFrameDuration(1f / (velocity * 2.5f));
                    }
                    else if (velocity > 0.5f)
                    {
                        texture = _animations[PlayerAnimation.Walk][textureListIndex];
                        animator.SetFrameDuration(1f / (velocity * 2.5f));
                    }
                    else
                    {
                        texture = _animations[PlayerAnimation.Idle][textureListIndex];
                        animator.SetFrameDuration(0.5f);
                    }

                    // Footsteps fire on frames 1 and 5, once each time the animator enters them.
                    // The setup call passes the ground tag and speed/15.
                    if (lastFrameSoundPlayed != animator.FrameOffset && velocity > 0f &&
                        (animator.FrameOffset == 1 || animator.FrameOffset == 5))
                    {
                        newFootstep = audioFootstep.Instantiate();
                        newFootstep.GetComponent<scrAudioFootstep>().setup(characterController.GetGroundTag(),
                            velocity / 15f, thisTransform.position);
                        lastFrameSoundPlayed = animator.FrameOffset;
                    }
                }
                else if (diveConsumedAngleAdd > 0 && characterController.state == MyCharacterController.States.Normal)
                {
                    texture = _animations[PlayerAnimation.Wallclimb][textureListIndex];
                    animator.SetFrameDuration(100f);
                    animator.FrameOffset = 0;
                }
                else if (characterController.state != MyCharacterController.States.WallJumping)
                {
                    // Airborne frames from vertical speed: below -5 gives Fall frame 1, -5 to 0
                    // gives Fall frame 0, above 5 gives Jump frame 1, and 0 to 5 gives Jump frame
                    // 0.
                    if (characterController.GetCurrentVelocity().y < -5f)
                    {
                        texture = _animations[PlayerAnimation.Fall][textureListIndex];
                        animator.SetFrameDuration(100f);
                        animator.FrameOffset = 1;
                    }
                    else if (characterController.GetCurrentVelocity().y < 0f)
                    {
                        texture = _animations[PlayerAnimation.Fall][textureListIndex];
                        animator.SetFrameDuration(100f);
                        animator.FrameOffset = 0;
                    }
                    else if (characterController.GetCurrentVelocity().y > 5f)
                    {
                        texture = _animations[PlayerAnimation.Jump][textureListIndex];
                        animator.SetFrameDuration(100f);
                        animator.FrameOffset = 1;
                    }
                    else
                    {
                        texture = _animations[PlayerAnimation.Jump][textureListIndex];
                        animator.SetFrameDuration(100f);
                        animator.FrameOffset = 0;
                    }
                }
            }
            else if (characterController.state  == MyCharacterController.States.Hurt || characterController.state == MyCharacterController.States.backToDaisy)
            {
                texture = _animations[PlayerAnimation.Hurt][textureListIndex];
                animator.SetFrameDuration(0.2f);
            }
            else if (characterController.state == MyCharacterController.States.Sitting)
            {
                texture = _animations[PlayerAnimation.Sit][textureListIndex];
                animator.SetFrameDuration(0.8f);
            }
            else if (characterController.state == MyCharacterController.States.LedgeHanging && animatorFront.gameObject.activeSelf)
            {
                animatorFront.SetAnimationStrip(_animations[PlayerAnimation.Hang][textureListIndex], false);
                animatorFront.SetFrameDuration(0.2f);
            }
            else if (characterController.state == MyCharacterController.States.Climbing && animatorFront.gameObject.activeSelf)
            {
                animatorFront.SetAnimationStrip(_animations[PlayerAnimation.Climb][textureListIndex], false);
                // Climb speed sets the frame rate, and a synth step sound plays each time the
                // front frame changes.
                animatorFront.SetFrameDuration(1f / velocity);
                if (lastFrontFrameSoundPlayed != animatorFront.FrameOffset)
                {
                    newFootstep = audioFootstep.Instantiate();
                    newFootstep.GetComponent<scrAudioFootstep>().setup("synth", 1f, thisTransform.position);
                    lastFrontFrameSoundPlayed = animatorFront.FrameOffset;
                }
            }
            else if (characterController.state == MyCharacterController.States.PreWalljump && animatorBack.gameObject.activeSelf)
            {
                diveConsumedAngleAdd = 0;
                // Pre-walljump shows its own strip while vertical speed is below 1 and the WallRun
                // strip otherwise.
                if (characterController.GetCurrentVelocity().y < 1f)
                {
                    animatorBack.SetAnimationStrip(_animations[PlayerAnimation.PreWalljump][textureListIndex], false);
                    animatorBack.SetFrameDuration(0.2f);
                }
                else
                {
                    animatorBack.SetAnimationStrip(_animations[PlayerAnimation.WallRun][textureListIndex], false);
                    animatorBack.SetFrameDuration(0.2f);
                }
            }
            // Later assignments overwrite texture, so the priority is GotItem, then Dive, then
            // Swim, then Walljump, then the state-based choice above.
            if (characterController.GetWallJumpTimer() > 0f && characterController.state != MyCharacterController.States.PreWalljump)
            {
                hasWalljumped = true;
            }
            if (hasWalljumped)
            {
                texture = _animations[PlayerAnimation.Walljump][textureListIndex];
                animator.SetFrameDuration(100f);
                animator.FrameOffset = 0;
                if (characterController.Motor.GroundingStatus.IsStableOnGround ||
                    (characterController.state != MyCharacterController.States.Normal &&
                     characterController.state != MyCharacterController.States.WallJumping))
                {
                    hasWalljumped = false;
                }
            }

            if (meshRendererCarry.enabled && animatorArrayCarry != null)
            {
                // Indexes strCarry by textureListIndex (0 or 1), so the carry list needs at least
                // two names when the front is shown.
                animatorArrayCarry.SetAnimationStrip(strCarry[textureListIndex], false);
            }

            if (characterController.state == MyCharacterController.States.Swimming)
            {
                texture = _animations[PlayerAnimation.Swim][textureListIndex];
                // Faster swimming animates faster and advances sineTimer, which rolls the sprite
                // by up to ±20 degrees. Stroke sounds fire on frames 1 and 3 at speed/5.
                animator.SetFrameDuration(1f / velocity);
                sineTimer += Time.deltaTime * velocity;
                {
                    Vector3 angle = thisTransform.eulerAngles;
                    thisTransform.eulerAngles = new Vector3(angle.x, angle.y, Mathf.Sin(sineTimer) * 20f);
                }
                if (lastFrameSoundPlayed != animator.FrameOffset && (animator.FrameOffset == 1 || animator.FrameOffset == 3))
                {
                    newFootstep = audioFootstep.Instantiate();
                    newFootstep.GetComponent<scrAudioFootstep>().setup("swim", velocity / 5f, thisTransform.position);
                    lastFrameSoundPlayed = animator.FrameOffset;
                }
            }
            else
            {
                sineTimer = 0f;
            }

            if (characterController.state == MyCharacterController.States.Diving)
            {
                texture = _animations[PlayerAnimation.Dive][textureListIndex];
                animator.SetFrameDuration(0.2f);
                Vector3 angle = thisTransform.eulerAngles;
                thisTransform.eulerAngles = new Vector3(angle.x, angle.y, characterController.GetCurrentVelocity().y * Mathf.Sign(thisTransform.localScale.x) * 1.2f);
            }

            if (isGettingItem)
            {
                texture = _animations[PlayerAnimation.GotItem][textureListIndex];
                animator.SetFrameDuration(0.2f);
                Vector3 angle = thisTransform.eulerAngles;
                thisTransform.eulerAngles = new Vector3(angle.x, angle.y, characterController.GetCurrentVelocity().y * Mathf.Sign(thisTransform.localScale.x) * 1.2f);
            }

            // Only once the animation is back at frame 0 may frame 1 trigger a sound again on the
            // next loop.
            if (lastFrameSoundPlayed > 0 && animator.FrameOffset == 0)
            {
                lastFrameSoundPlayed = -1;
            }

            if (characterController._diveConsumed && !characterController.Motor.GroundingStatus.IsStableOnGround && 
                (characterController.state == MyCharacterController.States.Normal || characterController.state == MyCharacterController.States.PreWalljump || characterController.state == MyCharacterController.States.WallJumping) &&
                !characterController.blockMovement)
            {
                Vector3 angle = thisTransform.eulerAngles;
                // Roll grows by 45×sin(progress×π/4). Progress rises 5 per second and is clamped
                // to 1, so after 0.2 s the roll reaches about 31.8 degrees.
                thisTransform.eulerAngles = new Vector3(angle.x, angle.y, angle.z + 45f * Mathf.Sin(diveConsumedAngleAdd * (Mathf.PI / 4)) * Mathf.Sign(thisTransform.localScale.x));
                diveConsumedAngleAdd += Time.deltaTime * 5f;
                diveConsumedAngleAdd = Mathf.Clamp(diveConsumedAngleAdd, 0f, 1f);
            }
            else
            {
                diveConsumedAngleAdd = 0f;
            }
        }

        // Wobble is applied after the roll effects above, on top of this frame's roll.
        HandleWobble();
        if (characterController.secretMoveTimer > 1f)
        {
            // Squishes during a secret move held past 1 s. With a timer of 2 and a wait time of 2
            // the multiplier is 1 - 0.3 = 0.7, never going below 0.4.
            squisher.multiplier = Mathf.Clamp(1f - (characterController.secretMoveTimer -1f) / characterController.secretMoveWaitTime * 0.6f, 0.4f, 1f);
        }
        else if (desquishing)
        {
            // Eases from desquisfrom back to 1 along deSquishCurve over 0.5 s, since the timer
            // rises 2 per second up to 1.
            if (deSquishTimer <= 1f)
            {
                deSquishTimer += Time.deltaTime * 2f;
                squisher.multiplier = Mathf.Clamp(deSquishCurve.Evaluate(deSquishTimer) * (1f - desquisfrom) + desquisfrom, desquisfrom, 1f);
            }
            else
            {
                squisher.multiplier = 1f;
                desquishing = false;
            }
        }
        else if (squisher.multiplier != 1f)
        {
            // A multiplier left off 1 by anything else starts a new ease-back from its current
            // value.
            desquisfrom = squisher.multiplier;
            deSquishTimer = 0f;
            desquishing = true;
        }
        // Applied last, so whichever texture won the overrides above is shown. In the textbox
        // branch texture stays at its initial value.
        animator.SetAnimationStrip(texture, false);
    }

    public void DoFlip(float amount, float speed, bool forward)
    {
        // Stops every coroutine on this behaviour, which includes any flip already running, before
        // starting the new one.
        StopAllCoroutines();
        StartCoroutine(Flipping(amount, speed, forward));
    }
    
    private IEnumerator Flipping(float amount, float speed, bool forward)
    {
        float flips = amount;
        MyCharacterController.States startState = characterController.state;
        isFlipping = true;
        float direction = 1f;
        if (!forward)
        {
            direction = -1f;
        }

        // Mirrored sprites spin the other way so the flip looks the same on screen.
        direction *= Mathf.Sign(transform.localScale.x);
        
        characterController.squisher.Stretch();

        while (!characterController.Motor.GroundingStatus.IsStableOnGround)
        {
            // The remaining flips shrink at a speed shaped by flipCurve over the remaining
            // fraction. Roll is added on top of the value Update set this frame. The loop ends on
            // stable ground or on entering Swimming, Climbing, LedgeHanging, or Diving from a
            // different starting state.
            flips -= Time.deltaTime * flipCurve.Evaluate(flips / amount) * speed;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y,
                transform.eulerAngles.z + 360 * flips * direction);

            if ((startState != MyCharacterController.States.Diving && characterController.state == MyCharacterController.States.Diving) || 
                characterController.state == MyCharacterController.States.Swimming || characterController.state == MyCharacterController.States.Climbing || characterController.state == MyCharacterController.States.LedgeHanging)
            {
                break;
            }
            yield return null;
        }
        isFlipping = false;
        // Roll returns to zero when the flip ends, however it ended.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
    }
    
    float wobbleFreq;
    float wobbleAmp;
    float wobbleDuration;
    float wobbleTimer;
    public void DoWobble(float freq, float amp, float duration)
    {
        // Restarting the timer starts a new wobble even while one is still running.
        wobbleTimer = 0f;
        wobbleAmp = amp;
        wobbleDuration = duration;
        wobbleFreq = freq;
    }
    private void HandleWobble()
    {
        if (wobbleTimer < wobbleDuration)
        {
            wobbleTimer += Time.deltaTime;
            // Decaying sine roll: the amplitude falls linearly from amp to 0 over the duration.
            // sin(t×freq×π) gives freq/2 cycles per second, so freq 4 gives 2 cycles per second.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + Mathf.Sin(wobbleTimer * wobbleFreq * Mathf.PI) * ((wobbleDuration - wobbleTimer) / wobbleDuration) * wobbleAmp);
            // Front and back renderers copy the main roll so all three sprites tilt together.
            animatorFront.transform.eulerAngles = new Vector3(animatorFront.transform.eulerAngles.x, animatorFront.transform.eulerAngles.y, transform.eulerAngles.z);
            animatorBack.transform.eulerAngles = new Vector3(animatorBack.transform.eulerAngles.x, animatorBack.transform.eulerAngles.y, transform.eulerAngles.z);
        }

        if (characterController.state == MyCharacterController.States.PreWalljump)
        {
            // Pre-walljump forces zero roll on all three sprites, after the wobble.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
            animatorFront.transform.eulerAngles = new Vector3(animatorFront.transform.eulerAngles.x,
                animatorFront.transform.eulerAngles.y, transform.eulerAngles.z);
            animatorBack.transform.eulerAngles = new Vector3(animatorBack.transform.eulerAngles.x,
                animatorBack.transform.eulerAngles.y, transform.eulerAngles.z);
        }
    }

    public void StartCarry(List<Texture> texture, float frameDuration)
    {
        animatorArrayCarry.SetFrameDuration(frameDuration);
        // Stores only the textures' names. Update applies them each frame while the carry renderer
        // is enabled.
        strCarry = texture.Select(x => x.name).ToArray();
        meshRendererCarry.enabled = true;
        isCarrying = true;
    }

    public void StopCarry()
    {
        meshRendererCarry.enabled = false;
        isCarrying = false;
    }

    public Squisher squisher;
    public AnimationCurve deSquishCurve;
    float deSquishTimer = 1f;
    float desquisfrom = 1f;
    bool desquishing = false;
}
}
