/*
 * Cycles a TextMeshPro label through one, two and three dots, changing about every quarter second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class scrAnimatedDotsText : MonoBehaviour
{
    private string[] _ellipses = { ".", "..", "..." };
    private TextMeshProUGUI _textMeshProUGUI;
    
    private int _numEllipses = 0;
    private float _ellipseTimer = 0.0f;

    private void OnEnable() {
        _textMeshProUGUI = GetComponent<TextMeshProUGUI>();
        // The label is cleared on enable, but the cycle index is not reset, so the cycle resumes
        // where it left off.
        _textMeshProUGUI.text = string.Empty;
    }

    private void Update() {
        // The timer rises by 4 per second and passes 1 after about 0.25 s; resetting it to 0 drops
        // any overshoot.
        _ellipseTimer += 4.0f * Time.deltaTime;
        if (_ellipseTimer > 1.0f) {
            _ellipseTimer = 0.0f;

            _textMeshProUGUI.text = _ellipses[_numEllipses];
            _textMeshProUGUI.ForceMeshUpdate();
            // Wraps the index through 0, 1, 2, then back to 0.
            _numEllipses = ++_numEllipses % _ellipses.Length;
        }
    }
}
