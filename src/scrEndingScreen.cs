/*
 * Runs the ending sequence. It points the waypoint marker at the end spot at start. While the
 * passive camera area is on, it fades the ending canvas in; once the logo time has passed and the
 * credits have ended, it fades the canvas out and sends the train to the next level.
 */
using UnityEngine;
using KinematicCharacterController.Core;

public class scrEndingScreen : MonoBehaviour {
    private Transform waypointCurrent;
    public Transform waypointEnd;

    public float durationLogoShow = 10f;
    public CanvasGroup endingGroup;
    public scrCredits credits;
    public int nextLevel = 7;
    public scrPassiveCameraArea cameraArea;

    private float timer;

    private void Start()
    {
        if (waypointCurrent != waypointEnd)
        {
            scrWaypointSystem.instance.MovePointer(waypointEnd.position, 3);
            waypointCurrent = waypointEnd;
        }
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        if (cameraArea.isOn)
        {
            timer += Time.deltaTime;
            // Fades out only when both the logo time has passed and the credits have ended;
            // otherwise it keeps fading in at one alpha unit per second.
            if (timer >= durationLogoShow && credits.ended)
            {
                if (endingGroup.alpha > -1)
                {
                    endingGroup.alpha -= deltaTime;
                }
            }
            else
            {
                if (endingGroup.alpha < 1)
                {
                    endingGroup.alpha += deltaTime;
                }
            }

            if(timer >= durationLogoShow && endingGroup.alpha <= 0 && credits.ended)
            {
                scrTrainManager.instance.UseTrain(nextLevel, true);
            }

            credits.StopLoop();

            if(scrSpeedRunData.instance != null)
            {
                scrSpeedRunData.SpeedRunData.onEndingScreen = true;
            }
        }
    }
}
