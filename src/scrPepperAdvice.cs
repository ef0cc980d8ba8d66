/*
 * Steers a character's advice toward the next coin the player still has to collect. Before the
 * main quest is done, the textbox trigger gets the main camera point and conversation. After that
 * it gets the first uncollected coin's point and a random conversation key, or
 * allCoinsConversation once none remain. The focus is refreshed once after the world data loads,
 * every 4 seconds while no textbox is open, and each time the player enters the trigger. Each
 * frame it also updates four collectible counters, rebuilding text only when a count changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;

public class scrPepperAdvice : MonoBehaviour
{
	public TriggerChecker trigger;
	public scrTextboxTrigger textboxTrigger;
	public List<Transform> cameraPoints;
	public List<string> coinFlags;
	public List<string> conversationKeys;
	public Transform mainCameraPoint;
	public string mainConversation;
	public string allCoinsConversation;

	[Header("Statistics")]
	public TextMeshProUGUI coinsTextmesh;
	public TextMeshProUGUI cassetesTextmesh;
	public TextMeshProUGUI keyTextmesh;
	public TextMeshProUGUI lettersTextmesh;
	private StringBuilder coinsStringBuilder = new StringBuilder(16);
	private StringBuilder cassettesStringBuilder = new StringBuilder(16);
	private StringBuilder lettersStringBuilder = new StringBuilder(16);
	private StringBuilder keyStringBuilder = new StringBuilder(16);
	private const string CollectiblesStringBuilderFormat = "{0} / {1}";
	private scrWorldSaveDataContainer worldData;
	private scrGameSaveManager saveManager;
	/// <summary>
	/// Set by SetCurrentFocus to one past the last collected or passed-over coin before the first
	/// uncollected one.
	/// </summary>
	private int currentFocus;
	private bool mainQuestComplete;
	private bool foundPlayer;
	private bool talked;
	private int previousWave = -1;
	private int previousCollectedCoins = -1;
	private int previousCassettes = -1;
	private int previousLetters = -1;
	private int previousKeys = -1;
	public static bool hasTalked;
	private float focusTimer;

	private void Start()
	{
		worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
		saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
		// Two entries are added so that camPoints[1], which SetCurrentFocus overwrites, exists
		// even if the list started empty.
		textboxTrigger.camPoints.Add(mainCameraPoint);
		textboxTrigger.camPoints.Add(mainCameraPoint);
		StartCoroutine("RemoveIfObtained");
	}

	private void Update()
	{
		focusTimer += Time.deltaTime;
		// Refocusing waits while a textbox is showing, so an open conversation keeps its camera
		// point and text.
		if (focusTimer >= 4f && !scrTextbox.instance.isOn)
		{
			focusTimer = 0f;
			SetCurrentFocus();
		}
		if (trigger.foundPlayer())
		{
			// Acts only on the frame the player enters; the first entry also starts the
			// conversation, later entries only refocus.
			if (!foundPlayer)
			{
				SetCurrentFocus();
				if (!talked)
				{
					textboxTrigger.Initiate();
					talked = true;
				}
				foundPlayer = true;
			}
		}
		else
		{
			foundPlayer = false;
		}
		hasTalked = talked;
		SetupStats();
	}

	private void SetCurrentFocus()
	{
		// mainQuestComplete becomes true once a "main" flag appears in the world data and is never
		// cleared here.
		for (int i = 0; i < worldData.coinFlags.Count; i++)
		{
			if (worldData.coinFlags[i] == "main")
			{
				mainQuestComplete = true;
			}
		}
		// Walks the coins in order. An entry with a missing or inactive camera point is passed
		// over, a collected one moves the focus past itself, and the first uncollected active one
		// stops the walk. E.g. with [a, b, c], a collected and b's point inactive: j=0 gives 1,
		// j=1 gives 2, and j=2 breaks, so the focus is on c.
		for (int j = 0; j < coinFlags.Count; j++)
		{
			if (cameraPoints[j] == null || !cameraPoints[j].gameObject.activeSelf)
			{
				currentFocus = j + 1;
				continue;
			}
			bool collected = false;
			for (int k = 0; k < worldData.coinFlags.Count; k++)
			{
				try
				{
					if (worldData.coinFlags[k] == coinFlags[j])
					{
						currentFocus = j + 1;
						collected = true;
					}
				}
				catch (System.Exception exception)
				{
					Debug.Log(exception);
				}
			}
			if (!collected)
			{
				break;
			}
		}
		// When the focus has passed the last coin, only the conversation changes and camPoints[1]
		// keeps its previous value.
		if (!mainQuestComplete)
		{
			textboxTrigger.camPoints[1] = mainCameraPoint;
			textboxTrigger.conversation = mainConversation;
		}
		else if (currentFocus < coinFlags.Count)
		{
			textboxTrigger.camPoints[1] = cameraPoints[currentFocus];
			textboxTrigger.conversation = conversationKeys[UnityEngine.Random.Range(0, conversationKeys.Count)];
		}
		else
		{
			textboxTrigger.conversation = allCoinsConversation;
		}
	}

	private void SetupStats()
	{
		// wave2 takes precedence over wave1 in choosing which per-level coin total is shown.
		int wave = 0;
		if (saveManager.gameData.generalGameData.wave2)
		{
			wave = 2;
		}
		else if (saveManager.gameData.generalGameData.wave1)
		{
			wave = 1;
		}
		int collectedCoins = worldData.coinFlags.Count;
		// The previous values start at -1, so the first call fills in the text and later calls
		// format only on a change.
		if (previousWave != wave || previousCollectedCoins != collectedCoins)
		{
			if (saveManager.gameData.generalGameData.wave2)
			{
				coinsStringBuilder.Clear();
				// Shown as "collected / total", with the total taken from levelData by this
				// world's worldIndex.
				coinsStringBuilder.AppendFormat(CollectiblesStringBuilderFormat, worldData.coinFlags.Count, levelData.coinsPerLevelWave2[worldData.worldIndex]);
				coinsTextmesh.SetText(coinsStringBuilder);
			}
			else if (saveManager.gameData.generalGameData.wave1)
			{
				coinsStringBuilder.Clear();
				coinsStringBuilder.AppendFormat(CollectiblesStringBuilderFormat, worldData.coinFlags.Count, levelData.coinsPerLevelWave1[worldData.worldIndex]);
				coinsTextmesh.SetText(coinsStringBuilder);
			}
			else
			{
				coinsStringBuilder.Clear();
				coinsStringBuilder.AppendFormat(CollectiblesStringBuilderFormat, worldData.coinFlags.Count, levelData.coinsPerLevel[worldData.worldIndex]);
				coinsTextmesh.SetText(coinsStringBuilder);
			}
		}
		if (previousCassettes != worldData.cassetteFlags.Count)
		{
			cassettesStringBuilder.Clear();
			cassettesStringBuilder.AppendFormat(CollectiblesStringBuilderFormat, worldData.cassetteFlags.Count, levelData.cassettesPerLevel[worldData.worldIndex]);
			cassetesTextmesh.SetText(cassettesStringBuilder);
		}
		if (previousLetters != worldData.letterFlags.Count)
		{
			lettersStringBuilder.Clear();
			lettersStringBuilder.AppendFormat(CollectiblesStringBuilderFormat, worldData.letterFlags.Count, levelData.lettersPerLevel[worldData.worldIndex]);
			lettersTextmesh.SetText(lettersStringBuilder);
		}
		if (previousKeys != worldData.keyAmount)
		{
			keyStringBuilder.Clear();
			keyStringBuilder.AppendFormat(CollectiblesStringBuilderFormat, worldData.keyAmount, levelData.keysPerLevel[worldData.worldIndex]);
			keyTextmesh.SetText(keyStringBuilder);
		}
		previousLetters = worldData.letterFlags.Count;
		previousCassettes = worldData.cassetteFlags.Count;
		previousKeys = worldData.keyAmount;
		previousCollectedCoins = collectedCoins;
		previousWave = wave;
	}

	private IEnumerator RemoveIfObtained()
	{
		// Waits a frame at a time until the world data has loaded, then sets the focus once so
		// already collected coins count.
		while (!worldData.worldLoaded)
		{
			yield return null;
		}
		SetCurrentFocus();
	}
}
