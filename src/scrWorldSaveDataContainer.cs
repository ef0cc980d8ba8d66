using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-world mirror of the save data. List fields hold the same list instances as gameData, so
/// changes to them land directly in the save.
/// </summary>
public class scrWorldSaveDataContainer : MonoBehaviour
{
    public static scrWorldSaveDataContainer instance;

    /// <summary>
    /// Index into gameData.worldsData; a value outside the list throws when loading.
    /// </summary>
    public int worldIndex;
    public scrGameSaveManager gameSaveManager;

    public bool worldLoaded = false;

    [Header("SaveData")]
    public List<string> coinFlags; //level|coin
    public List<string> cassetteFlags; //level|coin
    public List<string> fishFlags; //level|coin
    public List<string> letterFlags; //stamp|level|character|start|end
    public List<string> miscFlags;
    public List<graffitiPaint> graffitiPaints;
    public int volleyHighscore;
    public int bugAmount;
    public int keyAmount;

    public List<bool> bugsStatus; //status of intaraction for the bug, starts on false

    public List<bool> talkStatus; //status of talking interactions, starts on false

    void Awake()
    {
        instance = this;
        gameSaveManager = scrGameSaveManager.instance;
        StartCoroutine("LoadWorld");
    }

    private void Update()
    {
        // Refreshed every frame so this component follows a newer scrGameSaveManager.instance.
        gameSaveManager = scrGameSaveManager.instance;
    }

    public IEnumerator LoadWorld()
    {
        while (!gameSaveManager.loaded)
        {
            yield return null;
        }         

        // These lists are assigned by reference, so no copy is needed to write them back.
        coinFlags = gameSaveManager.gameData.worldsData[worldIndex].coinFlags;
        cassetteFlags = gameSaveManager.gameData.worldsData[worldIndex].cassetteFlags;
        fishFlags = gameSaveManager.gameData.worldsData[worldIndex].fishFlags;
        letterFlags = gameSaveManager.gameData.worldsData[worldIndex].letterFlags;
        miscFlags = gameSaveManager.gameData.worldsData[worldIndex].miscFlags;
        graffitiPaints = gameSaveManager.gameData.worldsData[worldIndex].graffitiPaints;

        volleyHighscore = gameSaveManager.gameData.worldsData[worldIndex].volleyHighscore;
        bugAmount = gameSaveManager.gameData.worldsData[worldIndex].bugAmount;

        keyAmount = gameSaveManager.gameData.worldsData[worldIndex].keyAmount;

        bugsStatus = gameSaveManager.gameData.worldsData[worldIndex].bugsStatus;
        //add as needed, so it can be updated easily
        while (bugsStatus.Count < 128)
        {
            bugsStatus.Add(false);
        }

        talkStatus = gameSaveManager.gameData.worldsData[worldIndex].talkStatus;
        //add as needed, so it can be updated easily
        while (talkStatus.Count < 128)
        {
            talkStatus.Add(false);
        }

        worldLoaded = true;
    }

    /// <summary>
    /// Lists are read back from the save since they are already shared. Value-type fields have to
    /// be written explicitly. Ends by writing the whole game to disk.
    /// </summary>
    public void SaveWorld()
    {
        coinFlags = gameSaveManager.gameData.worldsData[worldIndex].coinFlags;
        cassetteFlags = gameSaveManager.gameData.worldsData[worldIndex].cassetteFlags;
        fishFlags = gameSaveManager.gameData.worldsData[worldIndex].fishFlags;
        letterFlags = gameSaveManager.gameData.worldsData[worldIndex].letterFlags;
        miscFlags = gameSaveManager.gameData.worldsData[worldIndex].miscFlags;
        graffitiPaints = gameSaveManager.gameData.worldsData[worldIndex].graffitiPaints;

        gameSaveManager.gameData.worldsData[worldIndex].volleyHighscore = volleyHighscore;
        gameSaveManager.gameData.worldsData[worldIndex].bugAmount = bugAmount;

        gameSaveManager.gameData.worldsData[worldIndex].keyAmount = keyAmount;

        gameSaveManager.gameData.worldsData[worldIndex].bugsStatus = bugsStatus;

        gameSaveManager.gameData.worldsData[worldIndex].talkStatus = talkStatus;

        gameSaveManager.SaveGame();
    }

    public bool CanOpenLetterMenu()
    {
        foreach (WorldData world in gameSaveManager.gameData.worldsData)
        {
            if (world.letterFlags.Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Bit string from the most significant bit down, padded on the left to 32 digits, as
    /// BoolListToInt reads it. For example 5 gives 29 zeros and then "101", so entries 29 and 31
    /// are true. Negative inputs already have 32 digits.
    /// </summary>
    public List<bool> IntToBoolList(int input)
    {
        // Convert to binary string manually filling with zeros
        string binaryInput = System.Convert.ToString(input, 2);
        while (binaryInput.Length < 32)
        {
            binaryInput = "0" + binaryInput;
        }
        binaryInput = binaryInput.Substring(0, 32);

        // Create a bool list of the same length as the binary string
        List<bool> flagList = new List<bool>();
        for (int i = 0; i < binaryInput.Length; i++)
        {
            flagList.Add(false);
        }

        // Fill the bool list with values from the binary string
        for (int i = 0; i < flagList.Count; i++)
        {
            flagList[i] = binaryInput[i] == '1';
        }

        return flagList;
    }

    /// <summary>
    /// Pads the caller's list in place. Entry 0 becomes the most significant bit, and entries past
    /// 32 are dropped.
    /// </summary>
    public int BoolListToInt(List<bool> input)
    {
        Debug.Log(input);
        //fill in to be 32 bools
        while (input.Count < 32)
        {
            input.Add(false);
        }

        string cleanoutput = "";
        for(int i = 0; i < input.Count; i++)
        {
            if (input[i])
            {
                cleanoutput += "1";
            }
            else
            {
                cleanoutput += "0";
            }
        }

        cleanoutput = cleanoutput.Substring(0, 32);

        Debug.Log(cleanoutput);

        // A leading true gives a 32-bit pattern with the sign bit set, which is read as a negative
        // int.
        int output = System.Convert.ToInt32(cleanoutput, 2);
        Debug.Log(output);
        return output;
    }
}
