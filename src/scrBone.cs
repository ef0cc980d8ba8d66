/*
 * A spinning bone that, when its trigger reports the player, spawns the effect where it stands and
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class scrBone : MonoBehaviour
{
    public GameObject effect;
    public TriggerChecker trigger;
    public GameObject quads;


    void Start()
    {
        
    }

    void Update()
    {
        if (trigger.foundPlayer())
        {
            GameObject obj = Instantiate(effect);
            obj.transform.position = transform.position;
            // Destroy takes effect at the end of the frame, so the rotation lines below still run
            // once.
            Destroy(gameObject);
        }

        quads.transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time * 5) * 10); 
        transform.eulerAngles += new Vector3(0, Time.deltaTime * 90, 0);


    }
}
