using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;

/// <summary>
/// Shows one object per collected-flag count and raises scenery as flags are added; the last entry
/// ends the level.
/// </summary>
public class scrMiscFlagCountSwitch : MonoBehaviour
{   
    public List<GameObject> objectsToSwitch;
    public List<GameObject> objectsToRise;

    public static scrMiscFlagCountSwitch instance;

    public GameObject endDaisy;
    // Start is called before the first frame update
    void Start()
    {   
        instance = this;

        foreach(GameObject n in objectsToRise)
        {
            // Everything to rise starts hidden at a height of -70 until the saved count is known.
            n.transform.position = new Vector3(n.transform.position.x, -70f, n.transform.position.z);
        }

        StartCoroutine("RemoveIfObtained");
    }

    // Update is called once per frame
    void Update()
    {   
        //get the current size of the miscflags tracker. The index should be the same as the amount in the tracker,
        // up to the last switch entry.
        int currentFlag = Mathf.Min(scrWorldSaveDataContainer.instance.miscFlags.Count, objectsToSwitch.Count - 1);

        foreach(GameObject n in objectsToSwitch)
        {
            if(objectsToSwitch[currentFlag] != n)
            {
                n.SetActive(false);
            }
        }

        if(objectsToSwitch[currentFlag] != null)
        {
             objectsToSwitch[currentFlag].SetActive(true);
        }

        // Reaching the last switch entry stops scissors and water deaths, opens every flower and
        // sets the end flower as the checkpoint.
        if(currentFlag >=objectsToSwitch.Count-1)
        {
            scrScissor.destroyAll = true;

            MyCharacterController.instance.currentDaisy = endDaisy;

            scrWaterIsDeath.isOn = false;

            scrDaisy.alwaysOpen = true;
        }
    }

    public void Rise()
    {   
        StartCoroutine("AnimateRise");
    }

    private IEnumerator AnimateRise()
    {   
        //raise from a magical lake.
        int flagCount = scrWorldSaveDataContainer.instance.miscFlags.Count + 1;
        float myTimer = 0;
        if(flagCount < objectsToRise.Count && objectsToRise[flagCount] != null)
        {   GameObject myThing = objectsToRise[flagCount];

            // The timer runs from 0 to 1 over 2.5 seconds, moving the object from -70 to ground level
            // in place.
            while(myTimer <=1)
            {   //up the timer.
                myTimer+=Time.deltaTime/2.5f;
                //move thing.
                if(objectsToRise[flagCount] != null )
                    objectsToRise[flagCount].transform.position = Vector3.Lerp(new Vector3(myThing.transform.position.x,-70,myThing.transform.position.z), new Vector3(myThing.transform.position.x,0,myThing.transform.position.z), myTimer);
                yield return null;
            }
        }
    }
    /// <summary>
    /// After the save loads, lifts every object up to index count plus one to ground level in one
    /// step, without animation.
    /// </summary>
    private IEnumerator RemoveIfObtained()
    {
        while(!scrWorldSaveDataContainer.instance.worldLoaded)
        {
            yield return null;
        }

        int currentFlag = scrWorldSaveDataContainer.instance.miscFlags.Count;

        for(int i = 0; i <= currentFlag+1 && i < objectsToRise.Count; i++)
        {
            if(objectsToRise[i]!= null)
                objectsToRise[i].transform.position = new Vector3( objectsToRise[i].transform.position.x, 0f, objectsToRise[i].transform.position.z);
        }
    }
}
