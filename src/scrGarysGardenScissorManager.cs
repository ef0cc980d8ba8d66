/*
 * Drives the scrScissor objects found on enable, inactive ones included, with per-scissor state in
 * parallel arrays indexed like m_Scissors. Each frame it advances snip timers and toggles
 * animations, and enables audio only within each source's range of the camera. It also moves
 * scissors back and forth along their path, and destroyAll removes them all.
 */
using System;
using KinematicCharacterController.Core;
using UnityEngine;

public class scrGarysGardenScissorManager : MonoBehaviour {
    private scrScissor[] m_Scissors;

    private Transform[] m_ScissorTransforms;
    
    private bool[] m_IsOpen;
    private float[] m_SnipTimer;

    private bool[] m_MoveTowards;
    private float[] m_MoveTimer;
    private float[] m_MoveDuration;
    
    private AudioSource[] m_AudioSources;

    void OnEnable() {
        m_Scissors = FindObjectsOfType<scrScissor>(true);
        m_SnipTimer = new float[m_Scissors.Length];
        m_IsOpen = new bool[m_Scissors.Length];
        m_MoveTowards = new bool[m_Scissors.Length];
        m_MoveTimer = new float[m_Scissors.Length];
        m_MoveDuration = new float[m_Scissors.Length];
        m_ScissorTransforms = new Transform[m_Scissors.Length];
        m_AudioSources = new AudioSource[m_Scissors.Length];
        for (int i = 0; i < m_Scissors.Length; i++) {
            // Random start phases keep the scissors out of step with each other; a timer of 0.5 or
            // more starts open.
            m_SnipTimer[i] = UnityEngine.Random.Range(0f, 1f);
            m_IsOpen[i] = m_SnipTimer[i] >= 0.5f;
            m_Scissors[i].UpdateAnimation(m_IsOpen[i]);
            m_ScissorTransforms[i] = m_Scissors[i].transform;
            m_MoveTimer[i] = 0f;
            m_MoveDuration[i] = m_Scissors[i].moveDuration;
            m_MoveTowards[i] = true;
            m_AudioSources[i] = m_Scissors[i].GetComponent<AudioSource>();
        }
    }

    void Update() {
        if (scrScissor.destroyAll) {
            foreach (scrScissor scissor in m_Scissors) {
                Destroy(scissor.gameObject);
            }

            // Emptying the array stops later frames from destroying the same objects again while
            // destroyAll stays set.
            m_Scissors = Array.Empty<scrScissor>();
            return;
        }
        
        for (int i = 0; i < m_Scissors.Length; i++) {
            m_SnipTimer[i] += Time.deltaTime * 3f;
        }
        
        Vector3 playerPosition = PlayerCamera.instance.transform.position;

        for (int i = 0; i < m_AudioSources.Length; i++) {
            // Squared distances are compared, so no square root is needed: with a maxDistance of
            // 20, the source plays only while the camera is within 20 units (400 squared).
            m_AudioSources[i].enabled = Vector3.SqrMagnitude(m_ScissorTransforms[i].position - playerPosition) <
                                        (m_AudioSources[i].maxDistance * m_AudioSources[i].maxDistance);
        }
        
        for (int i = 0; i < m_Scissors.Length; i++) {
            bool wasOpen = m_IsOpen[i];
            // The timer grows by 3 per second. A closed scissor opens at 0.5, and an open one
            // closes at 1 and resets to 0, giving 1/6 second closed and 1/6 second open.
            bool shouldBeOpen = wasOpen ? m_SnipTimer[i] < 1f : m_SnipTimer[i] >= 0.5f;

            if (wasOpen == shouldBeOpen) { continue; }

            m_Scissors[i].UpdateAnimation(shouldBeOpen);

            m_IsOpen[i] = shouldBeOpen;
            
            if (!shouldBeOpen) {
                m_SnipTimer[i] = 0f;
            }
        }

        for (int i = 0; i < m_Scissors.Length; i++) {
            if (!m_Scissors[i].move) { continue; }
            
            m_Scissors[i].UpdatePosition(m_MoveTimer[i]);

            // MoveTimer runs from 0 to 1 over moveDuration seconds and then back, so a round trip
            // takes twice moveDuration. The position uses the value from before this frame's step.
            if (m_MoveTowards[i]) {
                m_MoveTimer[i] += Time.deltaTime / m_MoveDuration[i];
                
                if (m_MoveTimer[i] >= 1f) {
                    m_MoveTowards[i] = false;
                }
            } else {
                m_MoveTimer[i] -= Time.deltaTime / m_MoveDuration[i];
                
                if (m_MoveTimer[i] <= 0f) {
                    m_MoveTowards[i] = true;
                }
            }
        }
    }
}
