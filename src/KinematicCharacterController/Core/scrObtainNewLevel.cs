/*
 * Runs its whole job once in Start. buyableLevel is shifted up by one, so an inspector value of 2
 * means index 3, and its price is read from levelData.levelPrices. For a job interview it adds a
 * general flag; otherwise it unlocks that level and subtracts the price from the coins. Either way
 * the save is written. When gotoLevel is set, it then asks the train manager to load
 * levelData.trainSceneIndexes[insideTrainScene].
 */
using UnityEngine;


namespace KinematicCharacterController.Core
{
    public class scrObtainNewLevel : MonoBehaviour
    {

        public int buyableLevel;
        public int insideTrainScene;
        public bool gotoLevel = true;
        public bool postJobInterview;
        private int levelPrice;


        private scrGameSaveManager saveManager;
        private scrTrainManager trainManager;

        // Start is called before the first frame update
        void Start()
        {
            //Engage level
            buyableLevel++;

            levelPrice++;

            levelPrice = levelData.levelPrices[buyableLevel];

            saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
            trainManager = GameObject.FindGameObjectWithTag("TrainManager").GetComponent<scrTrainManager>();

            if (postJobInterview)
            {

                saveManager.gameData.generalGameData.generalFlags.Add("pepperInterview");

                saveManager.SaveGame();
            }
            else
            {

                saveManager.gameData.generalGameData.unlockedLevels[buyableLevel] = true;

                saveManager.gameData.generalGameData.coinAmount -= levelPrice;
                saveManager.SaveGame();
            }

            if (gotoLevel)
            {
                trainManager.UseTrain(levelData.trainSceneIndexes[insideTrainScene]);
            }


        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
