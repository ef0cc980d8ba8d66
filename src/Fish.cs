/*
 * Asset type holding a flag string, a conversation string and a material.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "fshNew", menuName = "Collectable/Fish")]
public class Fish : ScriptableObject {

    public string flag;

    public string fisherConversation;

    public Material material;

}
