/*
 * Holds one conversation as an editor-created asset: English lines, a speaker name, character and
 * player textures and voices, with accessors for the lines and name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "conNew", menuName = "Textbox/Conversation")]
public class Conversation : ScriptableObject
{
    [Header("Text")]
    public List<string> textsEn;
    public string nameEn;

    [Header("Texture Animations")]
    public List<Texture> texturesCharacter;
    public List<Texture> texturesPlayer;

    [Header("Texture Animations")]
    public List<Voice> Voices;

    /// <summary>
    /// The index must be from 0 to GetTextCount() minus one, or the list indexer throws.
    /// </summary>
    public string GetText(int index) { 
        return textsEn[index];
    }

    public string GetName() { 
        return nameEn;
    }

    public int GetTextCount() { 
        return textsEn.Count;
    }
}
