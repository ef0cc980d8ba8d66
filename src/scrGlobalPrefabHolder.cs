/*
 * Makes this component reachable through the static Instance field once Start has run.
 */
using UnityEngine;

public class scrGlobalPrefabHolder: MonoBehaviour
{

    public GameObject NpcIconPrefab;

    public static scrGlobalPrefabHolder Instance;
    void Start()
    {
        Instance = this;
    }
}
