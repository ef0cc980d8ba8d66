/*
 * Runs a quest in which diving into a tree drops its items one by one. Each hit hurts the player,
 * plays a shake effect and advances the tree's conversation key. After a delay it shows the next
 * item, and later it flags the conversation as new with a quest or reward icon. All items are
 * hidden four seconds after start, unless a save with the "tree" flag completes the quest first,
 * which shows them all and sets the final conversation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;


public class scrTreeQuest : MonoBehaviour {
    public List<scrUIhider> objects;
    public float waitAfterHit = 1;
    public List<string> conversationKeys;

    public scrTextboxTrigger treeText;
    private MyCharacterController characterController;
    public TriggerChecker trigger;
    private int currentObject;
    private int objectToDrop;
    public GameObject shakeFX;

    private scrWorldSaveDataContainer worldData;

    private void Start()
    {
        Invoke("DisableAllObjects", 4);

        characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();

        treeText.conversation = conversationKeys[0];
        treeText.ChangeIcon(scrTextboxTrigger.IconType.quest, true);

        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();

        StartCoroutine("RemoveIfObtained");
    }

    private void Update()
    {
        // A hit counts only while the player is diving, once the current conversation has been
        // read, and while currentObject is below the item count.
        if(trigger.foundPlayer() && characterController.state == MyCharacterController.States.Diving && !treeText.isNewConversation && currentObject < objects.Count)
        {
            characterController.Hurt();
            Instantiate(shakeFX);

            // The key index is one ahead of the item. With three items, hits 0, 1 and 2 select
            // keys 1, 2 and 3, so conversationKeys needs at least one more entry than there are
            // items.
            treeText.conversation = conversationKeys[currentObject + 1];
            objectToDrop = currentObject;
            // The index is passed by value, so the coroutine drops the item for this hit even
            // though currentObject is incremented right after.
            StartCoroutine(DropObject(waitAfterHit, currentObject));
            Invoke("UpdateConvoIcon", waitAfterHit + 1);
            currentObject++;
        }
    }

    IEnumerator DropObject(float timer, int index)
    {
        yield return new WaitForSeconds(timer);
        if(objects[index] == null)
        {
            yield break;
        }
        objects[index].gameObject.SetActive(true);
        objects[index].visible = true;
    }

    private void CompleteQuest()
    {
        // Sets currentObject to the last index, which also serves as the conversation key index
        // below; the coroutine then replaces that key with the final one.
        currentObject = objects.Count - 1;
        // The shown items stay out, so the delayed hiding from Start is called off.
        CancelInvoke("DisableAllObjects");
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {
                objects[i].visible = true;
                objects[i].gameObject.SetActive(true);
            }
        }
        treeText.conversation = conversationKeys[currentObject];
        treeText.ChangeIcon(scrTextboxTrigger.IconType.talk, false);
    }

    void DisableAllObjects()
    {
        for(int i = 0; i < objects.Count; i++)
        {
            if(objects[i] != null && objects[i].gameObject != null)
            objects[i].gameObject.SetActive(false);
        }
    }

    void UpdateConvoIcon()
    {
        if (currentObject == objects.Count - 1)
        {
            treeText.ChangeIcon(scrTextboxTrigger.IconType.reward, true);
        }
        else
        {
            treeText.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
        }

        treeText.isNewConversation = true;
    }

    IEnumerator RemoveIfObtained()
    {
        while (!worldData.worldLoaded)
        {
            yield return null;
        }
        for (int i = 0; i < worldData.coinFlags.Count; i++)
        {
            if (worldData.coinFlags[i] == "tree")
            {
                CompleteQuest();
                treeText.conversation = conversationKeys[conversationKeys.Count - 1];
            }
        }
    }
}
