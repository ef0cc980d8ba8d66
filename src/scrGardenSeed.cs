using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;
/// <summary>
/// Collectible whose name is its save flag; picking it up saves, sends the player to targetDaisy
/// and raises the next scenery piece.
/// </summary>
public class scrGardenSeed : MonoBehaviour
{   //Trigger checker for player
    public TriggerChecker trigger;
    public GameObject quads;
    //target daisy.
    public GameObject targetDaisy;
   
    scrWorldSaveDataContainer worldData;

    //main flag for this tracker.
    string flag;
    // Start is called before the first frame update
    void Start()
    {   
        // The object name is the saved flag, so two seeds with the same name count as one
        // collected seed.
        flag = this.name;

        worldData = scrWorldSaveDataContainer.instance;

        StartCoroutine("RemoveIfObtained");
    }


    // Update is called once per frame
    void Update()
    {
        if(trigger.foundPlayer())
        {   //add flag.
            // Flag is added before Rise runs, so Rise sees the new count.
            scrWorldSaveDataContainer.instance.miscFlags.Add(flag);
            scrWorldSaveDataContainer.instance.SaveWorld();
            //activate the daisy.
            MyCharacterController.instance.currentDaisy = targetDaisy;
            MyCharacterController.instance.BackToDaisy();
            //rise stuff.
            scrMiscFlagCountSwitch.instance.Rise();
            //delete the seed.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Waits for the world save to load, then removes the seed if its flag is already stored.
    /// </summary>
    private IEnumerator RemoveIfObtained()
    {
        while(!worldData.worldLoaded)
        {
            yield return null;
        }

        for (int i = 0; i < worldData.miscFlags.Count; i++)
        {   
            //remove any seeds that are obtained already from gameplay.
           
            if (worldData.miscFlags[i] == flag)
            {
               
                // Destroy takes effect at the end of the frame, so the loop keeps running safely
                // after this call.
                Destroy(gameObject);
            }
        }
    }
}
