using UnityEngine;

public class scrForceHomeY : MonoBehaviour
{
    public bool forceY = true;

    float homeY;
    public GameObject followObject;

    // Start is called before the first frame update
    void Start()
    {
        // Height is taken once at start; only x and z keep following the target.
        homeY = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (forceY){
            transform.position = new Vector3(followObject.transform.position.x, homeY, followObject.transform.position.z);
        }else{
            transform.position = followObject.transform.position;
        }
        
    }
}
