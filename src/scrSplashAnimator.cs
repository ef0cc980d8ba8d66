/*
 * Drives a splash effect whose height rises and falls, spins, spreads a ripple and fades out.
 * Start caches the renderers, audio pitch and scale, and flattens the object. Activate restarts
 * each run: it picks a clip, emits drips and sets up the per-frame state. Update grows y scale by
 * a velocity that gravity lowers each frame, fades alpha once that velocity turns negative, and
 * parks the object while dead. Activate must follow Start, which sets audioSource and
 * audioHomePitch.
 */
using UnityEngine;
using System.Collections.Generic;
public class scrSplashAnimator : MonoBehaviour {

	public GameObject splashIn, splashOut, ripple;
    public Renderer splashInRnd, splashOutRnd, rippleRnd;
    MaterialPropertyBlock alphaMpb;

    public ParticleSystem drips;
	public float intencity = 1;
	public int dripCount = 20;
	public float yScaleStartVelocity = 10;
	float yScaleVelocity = 10;
	public float yMaxScale = 6;
	public float gravity = 0.1f;
	public float rippleScaleSpeed = 0.02f;
	public float endRippleScale = 2;
	public float fadeDuration = 2;
    public float rotationSpeed = 1f;
    public List<AudioClip> audioClips;
	public float audioPitchRandomness = 0.3f;
    public float audioMaxVolume = 0.8f;
    float audioHomePitch;
    float alpha = 1;
    static readonly int TintColor = Shader.PropertyToID("_TintColor");
    /// <summary>
    /// isDead starts true, so until Activate runs Update only moves the object away.
    /// </summary>
    bool isDead = true, isDying = false;
    float rotation = 0;

    private AudioSource audioSource;
    public Vector3 homeScale;
    Vector3 resetScale;
    
    void Start () {
		intencity = Mathf.Clamp(intencity, 0.1f, 2);

		homeScale = transform.localScale;

		resetScale = transform.localScale;
		transform.localScale = new Vector3(homeScale.x, 0.05f, homeScale.z);

        rotation = Random.Range(-rotationSpeed, rotationSpeed);

        audioSource = GetComponent<AudioSource>();
        audioHomePitch = audioSource.pitch;
        audioSource.clip = audioClips[Random.Range(0, audioClips.Count)];
        // Example: home pitch 1, intencity 1 and randomness 0.3 give a pitch between 1.2 and 1.8.
        audioSource.pitch = Random.Range(-audioPitchRandomness, audioPitchRandomness) - (intencity / 2) + (audioHomePitch * 2);
        // Example: with the default audioMaxVolume of 0.8, intencity 1 gives volume 0.8 and
        // intencity 0.1 gives 0.6.
        audioSource.volume = Mathf.Clamp(intencity, 0.6f, audioMaxVolume);

        audioSource.enabled = false;

		yScaleVelocity = yScaleStartVelocity * intencity;

        splashInRnd = splashIn.GetComponent<Renderer>();
        splashOutRnd = splashOut.GetComponent<Renderer>();
        rippleRnd = ripple.GetComponent<Renderer>();

    }

    public void Activate()
    {
        isDead = false;
        isDying = false;

        intencity = Mathf.Clamp(intencity, 0.1f, 2);

        transform.localScale = m_CurrentScale = new Vector3(homeScale.x, 0.05f, homeScale.z);

        rotation = Random.Range(-rotationSpeed, rotationSpeed);

        audioSource.enabled = true;
        audioSource.clip = audioClips[Random.Range(0, audioClips.Count)];
        audioSource.pitch = Random.Range(-audioPitchRandomness, audioPitchRandomness) - (intencity / 2) + (audioHomePitch * 2);
        audioSource.volume = Mathf.Clamp(intencity, 0.6f, audioMaxVolume);
        audioSource.Play();

        // Example: 20 drips at intencity 1.5 emits 30.
        drips.Emit(Mathf.RoundToInt(dripCount * intencity));

        yScaleVelocity = yScaleStartVelocity * intencity;

        alpha = 1;
        // SetAlpha does nothing until this block exists, so tinting starts only after the first
        // Activate.
        alphaMpb = new MaterialPropertyBlock();
        alphaMpb.SetColor(TintColor, new Color(1, 1, 1, 1));
        SetAlpha();

        m_CurrentTransform = transform;
        m_CurrentEulerAngles = m_CurrentTransform.eulerAngles;
        m_RippleTransform = ripple.transform;
        m_CurrentRippleScale = m_RippleTransform.localScale;
    }

    private void SetAlpha () {
		if (alphaMpb != null) {
			alphaMpb.SetColor(TintColor, new Color(1, 1, 1, alpha));
			splashInRnd.SetPropertyBlock(alphaMpb);
			splashOutRnd.SetPropertyBlock(alphaMpb);
			rippleRnd.SetPropertyBlock(alphaMpb);
		}
	}

	Vector3 m_CurrentScale, m_CurrentRippleScale, m_CurrentEulerAngles;
	Transform m_CurrentTransform, m_RippleTransform;

	void Update () {

		if (!isDead) {

			// Gravity is applied per frame, as the scale step below is. Once velocity turns
			// negative, the fade starts and y scale shrinks toward the 0 clamp.
			yScaleVelocity -= gravity;

			if (yScaleVelocity < 0) {
				isDying = true;
			}

			if (isDying) {
				alpha -= Time.deltaTime / fadeDuration;
                SetAlpha();

				// The splash is dead only once the fade has passed zero and the clip has also
				// finished.
				if (alpha < 0 && !audioSource.isPlaying) {
					isDead = true;
					// homeScale is public, so this restores the value captured in Start before the
					// next Activate reads it.
					homeScale = resetScale;
                    audioSource.enabled = false;
				}
			}

			// Example: velocity 10 with gravity 0.1 becomes 9.9 on the first frame, raising y by
			// 0.495.
			m_CurrentScale += new Vector3(0, yScaleVelocity / 20, 0);
			m_CurrentScale = new Vector3(m_CurrentScale.x, Mathf.Clamp(m_CurrentScale.y, 0, yMaxScale) , m_CurrentScale.z);
			m_CurrentTransform.localScale = m_CurrentScale;
            
			m_CurrentEulerAngles += new Vector3(0, rotation, 0);
            // Together with the line above, the net turn is -rotation degrees each frame.
            m_CurrentEulerAngles += new Vector3(0, -rotation * 2, 0);
            m_CurrentTransform.eulerAngles = m_CurrentEulerAngles;

			// Each frame closes a fixed share of the gap. Example: x at 1, end 2 and speed 0.02
			// adds 0.02. Z is left unchanged.
			m_CurrentRippleScale += new Vector3 (
				(endRippleScale - m_CurrentRippleScale.x) * rippleScaleSpeed, 
				(endRippleScale - m_CurrentRippleScale.y) * rippleScaleSpeed, 
				0);
			
			m_RippleTransform.localScale = m_CurrentRippleScale;
        } else
        {
            transform.position = new Vector3(-5000, -5000, -5000);
        }   
	}
}
