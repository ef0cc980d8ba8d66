using UnityEngine;
using KinematicCharacterController.Core;

public class scrFXFishEnterPond : MonoBehaviour {
    // Start is called before the first frame update
    void Start(){
        scrFishingMaster.instance.DoPondEnterAnimation();
    }
}
