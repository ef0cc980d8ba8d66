/*
 * A cicada state machine: it sits until the player enters its trigger, wobbles for 0.35 seconds,
 * flies along its local up for 5 seconds while rolling, then flies home and sits. Each state runs
 * its one-time setup while stateStart is true, and SwitchState sets that flag, so states must
 * change through SwitchState. The first state is sit, with stateStart already true.
 */
using UnityEngine;

public class scrBugCicada : MonoBehaviour
{

    private States state;
    public TriggerChecker trigger;
    public GameObject visualSit;
    public GameObject visualFly;
    float timer;
    bool stateStart = true;

    Vector3 homePos;
    Vector3 homeAng;
    public scrWindWobble sitWobble;
    float startAngle;

    public enum States
    {
        sit,
        preFly,
        fly,
        flyBack
    }

    void Start()
    {
        homePos = transform.position;
        homeAng = transform.eulerAngles;
    }

    void Update()
    {
        switch (state)
        {
            case States.sit:

                Sit();

                break;
            case States.preFly:

                PreFly();

                break;
            case States.fly:

                Fly();

                break;
            case States.flyBack:

                FlyBack();

                break;
        }

    }

    void Sit()
    {
        if (stateStart)
        {
            visualFly.SetActive(false);
            visualSit.SetActive(true);
            transform.eulerAngles = homeAng;
            // Integer Range gives a yaw of -30 to 29 degrees around the home angle.
            transform.eulerAngles += new Vector3(0, Random.Range(-30, 30), 0);

            stateStart = false;
        }
        sitWobble.enabled = false;

        if (trigger.foundPlayer())
        {
            SwitchState(States.preFly);
        }
    }

    void PreFly()
    {
        if (stateStart)
        {
            timer = 0;
            

            stateStart = false;
        }
        sitWobble.enabled = true;
        timer += Time.deltaTime;
        if (timer > 0.35f)
        {
            SwitchState(States.fly);
        }
    }

    void Fly()
    {
        if (stateStart)
        {
            visualFly.SetActive(true);
            visualSit.SetActive(false);
            timer = 0;
            // The phase offset, 0 to 8, is kept through flyBack, so the roll carries on smoothly.
            startAngle = Random.Range(0, 9);

            stateStart = false;
        }
        sitWobble.enabled = false;

        // The cicada climbs at 6 units per second along its current up, which the roll set on the
        // previous frame.
        transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.up, Time.deltaTime * 6);
        transform.eulerAngles = new Vector3(homeAng.z, homeAng.y, Mathf.Sin(Time.time + startAngle) * 45);

        timer += Time.deltaTime;
        if (timer > 5)
        {
            SwitchState(States.flyBack);
        }
    }

    void FlyBack()
    {
        if (stateStart)
        {
            visualFly.SetActive(true);
            visualSit.SetActive(false);
            stateStart = false;
        }
        sitWobble.enabled = false;
                
        transform.position = Vector3.MoveTowards(transform.position, homePos, Time.deltaTime * 4);
        // Each frame it moves 4 units per second toward home and then 2 along its up.
        transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.up, Time.deltaTime * 2);
        transform.eulerAngles = new Vector3(homeAng.z, homeAng.y, Mathf.Sin(Time.time + startAngle) * 45);

        if (trigger.foundPlayer())
        {
            SwitchState(States.preFly);
        }

        // When the player is found in the same frame the cicada gets home, this later check wins
        // and it sits.
        if(Vector3.Distance(transform.position, homePos) < 0.1f)
        {
            SwitchState(States.sit);
        }

    }


    public void SwitchState(States newState)
    {      
        state = newState;
        stateStart = true;
    }

}
