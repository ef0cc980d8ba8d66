/*
 * A single manager instance calls ManagedUpdate on every registered butterfly from its own Update,
 * in registration order.
 */
using UnityEngine;
using System.Collections.Generic;

public class scrButterflyManager : MonoBehaviour
{
    public static scrButterflyManager Instance;

    private void OnEnable() {
        // Instance is set only while this component is enabled and is null otherwise.
        Instance = this;
    }

    private void OnDisable() {
        Instance = null;
    }


    List<scrBugButterfly> m_Bugs = new List<scrBugButterfly>();
    public void Register(scrBugButterfly b) { m_Bugs.Add(b); }
    public void Deregister(scrBugButterfly b) { m_Bugs.Remove(b); }

    void Update()
    {
        // Calling Register or Deregister while this loop runs changes the list during enumeration,
        // which makes List throw.
        foreach (scrBugButterfly bug in m_Bugs) {
            bug.ManagedUpdate();
        }
    }
}
