/*
 * Takes over the player camera and character controller and pins both to this object's transform,
 * so each run renders from the same fixed spot. FPS is measured over windows of about a quarter
 * second, sampled every logSpacing seconds through Invoke, and averaged once enough samples have
 * been logged.
 */
using UnityEngine;
using System.Collections.Generic;
using KinematicCharacterController;
using KinematicCharacterController.Core;

public class scrBenchmarkTester : MonoBehaviour
{
    private int frameCount = 0;
    private double dt = 0.0f;
    private double fps = 0.0f;
    private double updateRate = 4.0f;  // 4 updates per sec.
    public int amountOfLogs = 12;
    public int logSpacing = 5;
    private List<double> allLogs = new List<double>();
    private int currentLog = 0;

    KinematicCharacterController.Core.PlayerCamera cam;
    KinematicCharacterController.Core.MyCharacterController characterController;


    void Start()
    {
        characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<KinematicCharacterController.Core.MyCharacterController>();
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<KinematicCharacterController.Core.PlayerCamera>();

        // Turns off the camera script and parents the camera to this object at zero local offset
        // and rotation, so the view follows this transform.
        cam.scriptIsOn = false;
        
        cam.transform.SetParent(transform);
        cam.transform.localPosition = new Vector3(0, 0, 0);
        cam.transform.localEulerAngles = new Vector3(0, 0, 0);

        Invoke("Log", logSpacing);
    }

    void Update()
    {
        frameCount++;
        dt += Time.deltaTime;
        // When the window passes 0.25 s, FPS is the frame count divided by the elapsed time, and
        // the excess time carries over; for example, dt 0.26 leaves 0.01 for the next window.
        if (dt > 1.0 / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            dt -= 1.0 / updateRate;
        }

        // Reapplied every frame, so the character stays at this object's position.
        characterController.blockMovement = true;
        characterController.requestNewPosition(transform.position);
        characterController.transform.position = transform.position;
    }

    void Log()
    {
        Debug.Log("FPS " + currentLog + ": " + fps);
        allLogs.Add(fps);
        currentLog++;
        // Scheduling stops once currentLog exceeds amountOfLogs, so amountOfLogs + 1 samples are
        // averaged; the default 12 gives 13.
        if (currentLog > amountOfLogs)
        {
            double avrage = 0;
            for (int i = 0; i < allLogs.Count; i++)
            {
                avrage += allLogs[i];
            }
            avrage /= allLogs.Count;
            Debug.Log("FPS Avrage: " + avrage);
        }
        else
        {
            Invoke("Log", logSpacing);
        }
    }

}
