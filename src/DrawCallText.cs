/*
 * Shows a frame-rate readout in a child TextMeshPro label, recomputed every frame from Unity's
 * smoothed frame time and written through a reusable character buffer.
 */
using System;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;

public class DrawCallText : MonoBehaviour
{
    private TextMeshProUGUI _text;
    private bool _updateText;
    private PlayerCamera _playerCam;
    private Camera _cam;
    private float _avgFrameRate;
    private float _timer;

    public GameObject debugPositionParent;

    private CharArray _fpsChars = new(8);

    private void OnEnable()
    {
        _text = GetComponentInChildren<TextMeshProUGUI>();
        // Without a label, Update returns at once on every frame.
        _updateText = _text != null;
        _playerCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();
        _cam = Camera.main;
    }

    private void Update()
    {
        if (!_updateText)
            return;
        var current = Time.smoothDeltaTime;
        // The int cast truncates, so a smoothed frame time of 0.0167 s gives 59.88 and stores 59.
        _avgFrameRate = (int)(1f / current);
        _fpsChars.Clear();
        _fpsChars.Append("FPS: ");
        // Capped at 99, so a 144 fps frame still shows 99.
        _fpsChars.Append((int)Math.Round(Mathf.Min(_avgFrameRate, 99)));
        _text.SetText(_fpsChars);
    }
}
