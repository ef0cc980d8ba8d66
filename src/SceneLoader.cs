/*
 * Draws an IMGUI box near the bottom-left corner with Next and Back buttons that step through the
 * build's scenes, wrapping at both ends.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    void OnGUI()
    {
        GUI.Box(new Rect(10, Screen.height - 100, 100, 90), "Change Scene");

        if (GUI.Button(new Rect(20, Screen.height - 70, 80, 20), "Next"))
        {
            LoadNextScene();
        }

        if (GUI.Button(new Rect(20, Screen.height - 40, 80, 20), "Back"))
        {
            LoadPreScene();
        }
    }

    private void LoadPreScene()
    {
        //update the scene
        int next = Application.loadedLevel - 1;
        // Index 0 is never reached here: with 5 scenes, Back from scene 1 goes to 4.
        if (next < 1)
            next = Application.levelCount - 1;

        Application.LoadLevel(next);
    }

    private void LoadNextScene()
    {
        //update the scene
        int next = Application.loadedLevel + 1;
        // With 5 scenes, Next from 4 wraps to 1, skipping 0.
        if (next >= Application.levelCount)
            next = 1;

        Application.LoadLevel(next);
    }
}
