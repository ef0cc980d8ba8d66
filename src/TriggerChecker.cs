/*
 * Tracks what is currently inside this object's trigger volume: a set of colliders, a count of the
 * solid (non-trigger) ones, and a flag raised when a collider tagged "CharacterController" enters.
 * The enter and exit callbacks keep the set and the count in step. isEmpty rebuilds both from the
 * set before answering, and SearchTag returns the first tracked collider with a given tag. The
 * player flag is cleared when such a collider exits, or by either reset method.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TriggerChecker : MonoBehaviour {
    /// <summary>
    /// A set, so a collider reported as entering twice is held once. _count, however, still rises
    /// on each non-trigger entry until isEmpty recounts it.
    /// </summary>
    HashSet<Collider> colliders = new HashSet<Collider>(4);

    int _count;

    bool triggeredByPlayer = false;

    void Start() {
        _count = 0;
    }

    void OnTriggerEnter(Collider other) {
        if (!colliders.Contains(other)) {
            colliders.Add(other);
        }

        if (!other.isTrigger) {
            _count++;
        }


        // Any collider with this tag sets the flag. One tagged collider leaving clears it, even if
        // another tagged collider is still inside.
        if (other.CompareTag("CharacterController")) {
            triggeredByPlayer = true;
        }
    }

    void OnTriggerExit(Collider other) {
        if (colliders.Contains(other)) {
            colliders.Remove(other);
        }

        if (!other.isTrigger) {
            _count--;
        }


        if (other.CompareTag("CharacterController")) {
            triggeredByPlayer = false;
        }
    }

    /// <summary>
    /// True when no non-trigger collider is inside. A collider destroyed or switched off inside
    /// sends no exit, so it is dropped here and the solid ones left are counted again.
    /// </summary>
    public bool isEmpty() {
        colliders.RemoveWhere(col => col == null || !col.enabled || !col.gameObject.activeInHierarchy);
        _count = colliders.Count(col => !col.isTrigger);
        return _count == 0;
    }

    public bool foundPlayer() {
        return triggeredByPlayer;
    }

    public void resetTrigger() {
        triggeredByPlayer = false;
    }

    public Collider SearchTag(string searchTag) {
        foreach (Collider col in colliders) {
            if (col != null && col.CompareTag(searchTag)) {
                return col;
            }
        }

        return null;
    }

    public void ResetPlayerDetection() {
        triggeredByPlayer = false;
    }
}
