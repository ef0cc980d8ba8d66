/*
 * Once the scene's textbox is closed, drifts this object by moveSpeed per second and destroys it
 * when timer runs out. It can also fade its post-processing volume in while the textbox is open
 * and out after it closes.
 */
using UnityEngine;
using KinematicCharacterController.Core;

public class scrDieAfterTextbox : MonoBehaviour
{
    private scrTextbox textbox;
    public float duration = 5;
    float timer = 1;
    public bool fadePostProcessing;
    public Vector3 moveSpeed = new Vector3(0, 10, 0);
    private ZenvotoPostProcessingVolume ppvolume;

    // Start is called before the first frame update
    void Start()
    {
        textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();
        if (fadePostProcessing) {
            ppvolume = GetComponent<ZenvotoPostProcessingVolume>();
            ppvolume.Weight = 0;
        }


    }

    // Update is called once per frame
    void Update()
    {
        if (textbox.isOn == false)
        {

            // timer starts at 1 and falls by 1/duration per second, so with duration 5 the object
            // lives about 5 seconds after the textbox closes.
            timer -= Time.deltaTime/duration;
            if (fadePostProcessing)
            {
                ppvolume.Weight -= Time.deltaTime / duration;
            }
            transform.position += moveSpeed * Time.deltaTime;
            if (timer < 0)
            {
                Destroy(gameObject);
            }
               
        }
        else if(fadePostProcessing)
        {
            ppvolume.Weight += Time.deltaTime / duration;
            ppvolume.Weight = Mathf.Clamp(ppvolume.Weight, 0, 1);
        }
    }
}
