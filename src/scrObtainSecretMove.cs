/*
 * When the object starts, takes appleCost apples from the save, grants secretMove, and saves;
 * scrAppleSwitch reacts to that flag.
 */
using UnityEngine;

public class scrObtainSecretMove : MonoBehaviour
{
	public int appleCost = 250;
    void Start()
    {
        //Subtract Apples
		scrGameSaveManager.instance.gameData.generalGameData.appleAmount -= appleCost;

		//give secret move
		scrGameSaveManager.instance.gameData.generalGameData.secretMove = true;

		//save
		scrGameSaveManager.instance.SaveGame();
    }
}
