/*
 * Returns listed objects in rotation, beginning with the second entry; the list must be non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrInstantiable : MonoBehaviour
{
    public List<GameObject> instances;

    int index = 0;

    public GameObject Instantiate()
    {
        index++;
        if (index >= instances.Count)
        {
            index = 0;
        }
        return instances[index];
    }
}
