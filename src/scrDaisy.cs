using UnityEngine;
using KinematicCharacterController.Core;

/// <summary>
/// Checkpoint flower that opens when the controller marks it current and lets the player return to
/// it on the Action button.
/// </summary>
public class scrDaisy : MonoBehaviour
{
    //transform reference.
    MyCharacterController _characterController;
    //bool to tell the Daisy that it's the current Daisy.
    bool itsMe;
    //model stuffs.
    public GameObject modelOpen, modelClosed;
    //animation spin thing.
    float spinForce;

    float deltaTime;
    //audio thingies.
    public AudioSource audioSource;
    public ParticleSystem particles;
    //invincibility.
    public static bool alwaysOpen;
    // Start is called before the first frame update
    void Start()
    {
        _characterController = MyCharacterController.instance;
    }


    // Update is called once per frame
    void Update()
    {
        // Cached once per frame so the spin and the decay below use the same step.
        deltaTime =Time.deltaTime;
        //always open.
        if(alwaysOpen && _characterController.state != MyCharacterController.States.backToDaisy)
        {
            //spin up.
            transform.Rotate(new Vector3(0f,90f*deltaTime, 0f));
            //switch to open model.
            modelClosed.SetActive(false);
            modelOpen.SetActive(true);
        }
        else
        {
            //if the controller says that I am the thing.
            if(_characterController.currentDaisy == gameObject && !itsMe)
            {   
                //set spin force for animation thing.
                spinForce = 1f;
                //Set model status to be opened.
                modelClosed.SetActive(false);
                modelOpen.SetActive(true); 
                //audio emit
                audioSource.Play();
                particles.Emit(20);
                //set status to me.
                itsMe = true;
            }
            else
            if(_characterController.currentDaisy != gameObject && itsMe)
            {
                //spin force.
                spinForce = 0.5f;
                //set status to closed.
                modelClosed.SetActive(true);
                modelOpen.SetActive(false);
                itsMe = false;
            }
        
            //spinning animation update.
            if(spinForce > 0)
            {
                // Spin starts at 500 degrees a second and fades over two seconds from 1, or one
                // second from 0.5 when closing.
                transform.Rotate(new Vector3(0,spinForce*500f*deltaTime));
                spinForce -= deltaTime /2;
            }
        }
        //if the player is close to this, and not backing to the Daisy, then show a button for it.
        if(Vector3.Distance(transform.position, _characterController.transform.position) < 2f && _characterController.state != MyCharacterController.States.backToDaisy)
        {
            // Shown every frame the player is within 2 units, so the prompt must be re-shown each
            // frame to stay up.
            scrActionButtonPromt.instance.Show("ToStart", true);
            if (GameInput.GetButton("Action", GameInputFilter.GAME))
            {
                // Clearing currentDaisy first makes this flower close on the next frame, as itsMe
                // no longer matches.
                _characterController.currentDaisy = null;
                _characterController.BackToDaisy();
            }
        }
    }    
}
