/*
 * Runs a torii-and-dragon quest. Update steers the waypoint marker through the stages from textbox
 * states, tracks which torii triggers the player has passed, and shows the spirit realm once all
 * are passed. Touching the bad torii resets that progress. A static wind cue event, received by a
 * listener registered while enabled, completes the quest on the next Update: the quest objects
 * swap for the reward, the turbine and wind turn on, and the dragon's conversation changes. The
 * rest of Update animates a torii counter and a copy that falls away when progress is lost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;
using TMPro;

public class scrWindDragonManager : MonoBehaviour {
    public GameObject spiritRealm;
    public GameObject Quest;
    public GameObject Reward;
    public scrTextboxTrigger pellyTrigger;
    public scrTextboxTrigger pellyRewardTrigger;
    public scrTextboxTrigger dragonTextTrigger;
    public scrTextboxTrigger tipTrigger1;
    public scrTextboxTrigger tipTrigger2;
    public scrFadeCharacter dragonFader;
    public ParticleSystem dragonParticles;
    public TriggerChecker spiritRealTrigger;
    public string dragonTextPost;

    public AudioSource audioSource;
    public AudioClip goodSound;
    public AudioClip badSound;

    public GameObject wind;
    public scrPropeller turbine;
    public List<TriggerChecker> toriiTriggers;
    public List<bool> triggeredTorii = new List<bool>();
    public TriggerChecker badToriiTrigger;
    /// <summary>
    /// Stays true once set until the bad torii trigger clears it, so the per-torii loop pauses
    /// while all are passed.
    /// </summary>
    public bool triggeredAllTorii;
    private bool rewardGotten;
    /// <summary>
    /// Set by the event listener and consumed in Update, so CompleteQuest runs from Update rather
    /// than inside the event call.
    /// </summary>
    [HideInInspector]
    public bool windCue;
    public bool questCompleted;
    public float particleRate = 1;
    /// <summary>
    /// Accumulates at particleRate per second; each time it passes 1, one particle is emitted if
    /// the spirit realm is active, so the default rate of 1 gives about one particle per second.
    /// </summary>
    private float particleTimer;
    private scrWorldSaveDataContainer worldData;


    public Transform waypointCurrent;
    public Transform waypointInitial;
    public Transform waypointCity;
    public Transform waypointTorii;
    public Transform waypointDragon;

    public scrTextboxTrigger PepperTrigger;

    public TextMeshProUGUI counterTextMesh;
    public TextMeshProUGUI counterShadowTextMesh;
    public TextMeshProUGUI counterFallTextMesh;
    public TextMeshProUGUI counterFallShadowTextMesh;
    public GameObject counterFallGroup;
    private Vector3 counterFallVelocity;
    public CanvasGroup counterGroup;
    public AnimationCurve counterAnimation;
    private float counterAnimationTimer;
    private int counter;
    private int counterPrevious;
    private Vector3 counterFallGroupHomePos;

    /// <summary>
    /// True only when the save already had the completion flag; it blocks the initial pointer and
    /// hides the marker on completion.
    /// </summary>
    private bool loadedComplete;

    private float deltaTime;
    private void OnEnable()
    {
        scrWindCue.windCueEvent.AddListener(ListenToWindCue);
    }

    private void OnDisable()
    {
        scrWindCue.windCueEvent.RemoveListener(ListenToWindCue);
    }

    private void ListenToWindCue(bool _b)
    {
        windCue = true;
    }

    private void Start()
    {
        Quest.SetActive(true);
        Reward.SetActive(false);
        turbine.enabled = false;
        wind.SetActive(false);
        spiritRealm.SetActive(false);

        counterTextMesh.text = "";
        counterShadowTextMesh.text = "";
        counterFallTextMesh.text = "";
        counterFallShadowTextMesh.text = "";
        counterFallGroupHomePos = counterFallGroup.transform.localPosition;

        // Appends one false per trigger; the two lists share indices only if triggeredTorii starts
        // empty.
        for (int i = 0; i < toriiTriggers.Count; i++)
        {
            triggeredTorii.Add(false);
        }

        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();

        StartCoroutine("RemoveIfObtained");
    }

    private void Update()
    {
        deltaTime = Time.deltaTime;
        // Pointer stages follow textbox reads: the initial spot until pelly has been spoken to,
        // then the city, then the torii once both tips have been read. Each check compares
        // waypointCurrent, so MovePointer runs only on a change.
        if (!PepperTrigger.isNewConversation && !triggeredAllTorii && !questCompleted && pellyTrigger.isNewConversation && !loadedComplete && waypointCurrent != waypointInitial)
        {
            scrWaypointSystem.instance.MovePointer(waypointInitial.position, 20);
            waypointCurrent = waypointInitial;
        }

        if (!PepperTrigger.isNewConversation && !triggeredAllTorii && !questCompleted && !pellyTrigger.isNewConversation && waypointCurrent != waypointCity)
        {
            scrWaypointSystem.instance.MovePointer(waypointCity.position, 40);
            waypointCurrent = waypointCity;
        }

        if (!pellyRewardTrigger.isNewConversation && questCompleted)
        {
            scrWaypointSystem.instance.EnableIcon(false);
        }


        if (!pellyTrigger.isNewConversation && !questCompleted && !triggeredAllTorii && !tipTrigger1.isNewConversation && !tipTrigger2.isNewConversation && waypointCurrent != waypointTorii)
        {
            scrWaypointSystem.instance.MovePointer(waypointTorii.position, 30);
            waypointCurrent = waypointTorii;
        }

        if (!triggeredAllTorii)
        {
            for (int i = 0; i < toriiTriggers.Count; i++)
            {
                if (toriiTriggers[i].foundPlayer())
                {
                    if (!triggeredTorii[i])
                    {
                        // Pitch rises by 0.1 for each newly passed torii, for example 1.0, 1.1,
                        // 1.2 if it started at 1; touching the bad torii sets it back to 1.
                        audioSource.pitch += 0.1f;
                        audioSource.clip = goodSound;
                        audioSource.Play();
                    }
                    triggeredTorii[i] = true;
                }
            }

            // Assumes all are passed and clears the flag on any false entry; an empty trigger list
            // makes it true on the first frame.
            triggeredAllTorii = true;
            for (int i = 0; i < toriiTriggers.Count; i++)
            {
                if (!triggeredTorii[i])
                {
                    triggeredAllTorii = false;
                }
            }

            if (triggeredAllTorii)
            {
                spiritRealm.SetActive(true);
                if (waypointCurrent != waypointDragon && !questCompleted)
                {
                    scrWaypointSystem.instance.MovePointer(waypointDragon.position, 20);
                    waypointCurrent = waypointDragon;
                }
            }
        }

        // The bad sound and falling counter play only if some progress is being lost; the reset
        // itself runs on every touch.
        if (badToriiTrigger.foundPlayer())
        {
            bool shouldPlayBadSound = false;
            for (int i = 0; i < toriiTriggers.Count; i++)
            {
                if (triggeredTorii[i])
                {
                    shouldPlayBadSound = true;
                }
            }
            if (shouldPlayBadSound)
            {
                audioSource.pitch = 1;
                audioSource.clip = badSound;
                audioSource.Play();

                DropCounter();
            }

            spiritRealm.SetActive(false);
            triggeredAllTorii = false;
            for (int i = 0; i < toriiTriggers.Count; i++)
            {
                triggeredTorii[i] = false;
            }
        }

        // Inside the spirit realm trigger the dragon fades in and the counter text is cleared, and
        // the change check below does not rewrite it until the count changes.
        if (spiritRealTrigger.foundPlayer())
        {
            dragonFader.visible = true;
            counterTextMesh.text = "";
            counterShadowTextMesh.text = "";
        } else
        {
            dragonFader.visible = false;
        }

        if (windCue)
        {
            CompleteQuest();
            windCue = false;
        }

        particleTimer += deltaTime * particleRate;
        if(particleTimer > 1)
        {
            particleTimer = 0;
            if (spiritRealm.activeSelf)
            {
                dragonParticles.Emit(1);
            }
        }

        // Fancy counters

        counter = 0;
        // Recounts passed torii from scratch each frame, so a reset by the bad torii shows up as a
        // drop to 0.
        for (int i = 0; i < triggeredTorii.Count; i++)
        {
            if (triggeredTorii[i])
            {
                counter++;
            }
        }

        if (counter != counterPrevious)
        {
            counterPrevious = counter;
            // Counts 1 to 6 each map to their own glyph and 0 clears the text; a count above 6
            // matches no case and leaves the previous text in place.
            switch (counter)
            {
                case 0:
                    counterTextMesh.text = "";
                    break;
                case 1:
                    counterTextMesh.text = "一";
                    break;
                case 2:
                    counterTextMesh.text = "二";
                    break;
                case 3:
                    counterTextMesh.text = "三";
                    break;
                case 4:
                    counterTextMesh.text = "四";
                    break;
                case 5:
                    counterTextMesh.text = "五";
                    break;
                case 6:
                    counterTextMesh.text = "六";
                    break;

            }

            counterShadowTextMesh.text = counterTextMesh.text;

            // The falling copy keeps the last non-empty text, so after a reset to 0 it still shows
            // the count that was lost.
            if (counterTextMesh.text != "")
            {
                counterFallShadowTextMesh.text = counterTextMesh.text;
                counterFallTextMesh.text = counterTextMesh.text;
            }

            counterAnimationTimer = 0;
        }

        if(counterAnimationTimer < 1)
        {
            // Dividing by 0.3 makes the pop last 0.3 seconds. Alpha is the timer times 4, so it
            // reaches 1 after about 0.075 seconds, and scale is 1 plus the curve value.
            counterAnimationTimer += deltaTime/0.3f;
            counterGroup.alpha = counterAnimationTimer * 4;
            float scale = 1f + counterAnimation.Evaluate(counterAnimationTimer);
            counterGroup.transform.localScale = new Vector3(scale,scale,scale);
        }

        if (counterFallGroup.activeSelf)
        {
            // Gravity is 4 local units per second squared, scaled by 640 when applied to position;
            // the group spins at 180 degrees per second and hides once it drops below -4000.
            counterFallVelocity += new Vector3(0, -4, 0) * deltaTime;
            counterFallGroup.transform.localPosition += counterFallVelocity * deltaTime * 640;
            counterFallGroup.transform.localEulerAngles += new Vector3(0, 0, -180) * deltaTime;

            if (counterFallGroup.transform.localPosition.y < -4000)
            {
                counterFallGroup.SetActive(false);
            }
        }


    }

    private void DropCounter()
    {
        counterFallGroup.transform.localPosition = counterFallGroupHomePos;
        counterFallGroup.transform.localEulerAngles = new Vector3(0, 0, 0);
        // The integer overload of Random.Range excludes its upper bound, so the sideways push is
        // -1 or 0; the upward speed starts at 0.5.
        counterFallVelocity = new Vector3((float)Random.Range(-1, 1), 0.5f, 0);
        counterFallGroup.SetActive(true);
    }

    private void CompleteQuest()
    {
        if (!questCompleted)
        {
            Quest.SetActive(false);
            Reward.SetActive(true);
            dragonTextTrigger.conversation = dragonTextPost;
            turbine.enabled = true;
            wind.SetActive(true);
            questCompleted = true;

            if(waypointCurrent != waypointInitial)
            {
                scrWaypointSystem.instance.MovePointer(waypointInitial.position, 20);
                waypointCurrent = waypointInitial;
            }

            if(loadedComplete)
            {
                scrWaypointSystem.instance.EnableIcon(false);
            }

            pellyTrigger.ChangeIcon(scrTextboxTrigger.IconType.reward, true);
        }
    }

    IEnumerator RemoveIfObtained()
    {
        while (!worldData.worldLoaded)
        {
            yield return null;
        }
        for (int i = 0; i < worldData.coinFlags.Count; i++)
        {
            if (worldData.coinFlags[i] == "main")
            {
                loadedComplete = true;
                CompleteQuest();
                scrWaypointSystem.instance.EnableIcon(false);
                rewardGotten = true;
            }
        }
    }
}
