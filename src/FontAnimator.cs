/*
 * Animates a TextMeshPro label. Colours fade between the shared scheme's font colours on state
 * changes, and characters can be moved by shifting their vertices. OnEnable finds the text
 * component and subscribes to the text-changed event, which resizes a private per-sub-mesh vertex
 * buffer to match the mesh. TextAnimation writes each visible character's shifted quad into that
 * buffer, and SetTextMeshBuffers pushes every buffer to its mesh and redraws it.
 * MenuColorSchemePicker.ColorScheme must be set before OnEnable reads it.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FontAnimator : MonoBehaviour
{
    // Config
    public bool DarkFont;

    TextMeshProUGUI text;

    Coroutine _colorCoroutine;
    Coroutine _textCoroutine;

    public enum FontState
    {
        DEFAULT,
        HIGHLIGHTED,
        WIGGLE_L_TO_R,
        WIGGLE_R_TO_L
    }
    /// <summary>
    /// Starts at DEFAULT, so a first request for DEFAULT returns early and no fade runs.
    /// </summary>
    FontState _currentState;

    private void OnEnable()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.color = GetDefaultColor();
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(OnTextChanged);
    }

    private void OnDisable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(OnTextChanged);
    }

    /// <summary>
    /// Holds one array per sub-mesh, indexed by material reference index, with that mesh's edited
    /// vertex positions.
    /// </summary>
    Vector3[][] _vertexBuffer = new Vector3[0][];

    void OnTextChanged(UnityEngine.Object obj)
    {
        // The event is raised for every TextMeshPro object, so only this label's changes are
        // handled.
        if (obj == text)
        {
            var tmpText = text.textInfo;
            // The outer array only grows and may be longer than meshInfo. Each inner array is
            // reallocated at the current vertex count, which discards earlier edits.
            if (_vertexBuffer.Length < tmpText.meshInfo.Length)
            {
                _vertexBuffer = new Vector3[tmpText.meshInfo.Length][];
            }
            for (int i = 0; i < tmpText.meshInfo.Length; i++)
            {
                int length = tmpText.meshInfo[i].vertices.Length;
                _vertexBuffer[i] = new Vector3[length];
            }
        }
    }

    private void Update()
    {
    }

    Color GetDefaultColor()
    {
        return DarkFont ?
            MenuColorSchemePicker.ColorScheme.DarkFontColor :
            MenuColorSchemePicker.ColorScheme.LightFontColor;
    }
    Color GetHighlightedColor()
    {
        // Dark fonts use DarkFontColor for both states, so highlighting leaves their colour
        // unchanged.
        return DarkFont ?
            MenuColorSchemePicker.ColorScheme.DarkFontColor :
            MenuColorSchemePicker.ColorScheme.HighlightedFontColor;
    }

    public void DoStateTransition(FontState state, bool immediate = false)
    {
        // A repeated request for the current state is ignored, so a running fade is not restarted.
        if (_currentState == state)
        {
            return;
        }

        switch (state)
        {
            case FontState.DEFAULT:
                StopColorAnimation();
                _colorCoroutine = StartCoroutine(FadeColor(GetDefaultColor(), 0.1f));
                break;
            case FontState.HIGHLIGHTED:
                StopColorAnimation();
                _colorCoroutine = StartCoroutine(FadeColor(GetHighlightedColor(), 0.1f));
                break;
            case FontState.WIGGLE_L_TO_R:
                break;
            case FontState.WIGGLE_R_TO_L:
                break;
        }
        _currentState = state;
    }

    void SetFontColor(Color targetColor)
    {
        text.color = targetColor;
    }

    void StopColorAnimation()
    {
        if (_colorCoroutine != null)
        {
            StopCoroutine(_colorCoroutine);
        }
        _colorCoroutine = null;
    }

    /// <summary>
    /// Eases with smoothstep from the current text colour to the target, one step per frame, then
    /// sets the exact target and clears the handle.
    /// </summary>
    public virtual IEnumerator FadeColor(Color targetColor, float animationLength = 0.1f)
    {
        float timer = 0f;
        float time = 0;
        Color oldColor = text.color;

        while (timer < animationLength)
        {
            time = Mathf.SmoothStep(0, 1, timer / animationLength);
            text.color = Color.Lerp(oldColor, targetColor, time);

            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        text.color = targetColor;
        _colorCoroutine = null;
        yield break;
    }

    /// <summary>
    /// For animationLength seconds, calls animationFunction for every character on every line with
    /// a progress from 0 up to just under 1. It shifts each character's quad by the returned
    /// offset, measured around the line's centre. The offsets are rebuilt from the mesh's source
    /// vertices every frame, so they do not add up.
    /// </summary>
    IEnumerator TextAnimation(Func<TMP_TextInfo, int, float, Vector3> animationFunction, float animationLength = 0.3f)
    {
        // First, do an update that forces the meshes
        text.ForceMeshUpdate();

        TMP_TextInfo textInfo = text.textInfo;


        float timer = 0f;
        float time = 0;

        while (timer < animationLength)
        {
            // Progress is linear, unlike the colour fades, so any easing is up to
            // animationFunction.
            time = timer / animationLength;

            // Iterate through all lines
            for (int lineIndex = 0; lineIndex < textInfo.lineCount; lineIndex++)
            {
                // Get center of line
                Vector3 centerOfLine = GetCenterOfLine(lineIndex);
                var currentLine = textInfo.lineInfo[lineIndex];

                // Iterate through all characters
                for (int i = currentLine.firstCharacterIndex; i <= currentLine.lastCharacterIndex; i++)
                {
                    Vector3 shift = animationFunction(textInfo, i, time);

                    // The translation is the function's offset.
                    Matrix4x4 t = Matrix4x4.TRS(shift, Quaternion.identity, Vector3.one);

                    SetCharacterTRS(i, t, centerOfLine);
                }
            }
            timer += Time.deltaTime;
            SetTextMeshBuffers();
            yield return new WaitForEndOfFrame();
        }

        _textCoroutine = null;
        yield break;
    }

    Vector3 GetCenterOfLine(int lineIndex)
    {
        TMP_TextInfo textInfo = text.textInfo;
        var firstChar = textInfo.lineInfo[lineIndex].firstCharacterIndex;
        var lastChar = textInfo.lineInfo[lineIndex].lastCharacterIndex;

        // The midpoint of the first character's bottom-left and the last character's top-right
        // corners. For example, corners (0,0) and (100,20) give (50,10).
        Vector3 centerOfLine = (textInfo.characterInfo[firstChar].bottomLeft + textInfo.characterInfo[lastChar].topRight) / 2f;
        return centerOfLine;
    }

    void SetCharacterTRS(int characterIndex, Matrix4x4 trs, Vector3 centerOfLine)
    {
        TMP_TextInfo textInfo = text.textInfo;

        // Invisible characters such as spaces have no quad, so they are skipped.
        if (textInfo.characterInfo[characterIndex].isVisible == false)
        {
            return;
        }

        var mIndex = textInfo.characterInfo[characterIndex].materialReferenceIndex;
        // vertexIndex is the first of four consecutive vertices that make up this character's
        // quad.
        var vIndex = textInfo.characterInfo[characterIndex].vertexIndex;

        // Get vertex information
        Vector3[] sourceVertices = textInfo.meshInfo[mIndex].vertices;

        // Take away center
        _vertexBuffer[mIndex][vIndex + 0] = sourceVertices[vIndex + 0] - centerOfLine;
        _vertexBuffer[mIndex][vIndex + 1] = sourceVertices[vIndex + 1] - centerOfLine;
        _vertexBuffer[mIndex][vIndex + 2] = sourceVertices[vIndex + 2] - centerOfLine;
        _vertexBuffer[mIndex][vIndex + 3] = sourceVertices[vIndex + 3] - centerOfLine;

        // Apply transformation
        _vertexBuffer[mIndex][vIndex + 0] = trs.MultiplyPoint3x4(_vertexBuffer[mIndex][vIndex + 0]);
        // For a pure translation the centring cancels out. It changes the result only if trs also
        // rotates or scales.
        _vertexBuffer[mIndex][vIndex + 1] = trs.MultiplyPoint3x4(_vertexBuffer[mIndex][vIndex + 1]);
        _vertexBuffer[mIndex][vIndex + 2] = trs.MultiplyPoint3x4(_vertexBuffer[mIndex][vIndex + 2]);
        _vertexBuffer[mIndex][vIndex + 3] = trs.MultiplyPoint3x4(_vertexBuffer[mIndex][vIndex + 3]);

        // Add center back to continue
        _vertexBuffer[mIndex][vIndex + 0] += centerOfLine;
        _vertexBuffer[mIndex][vIndex + 1] += centerOfLine;
        _vertexBuffer[mIndex][vIndex + 2] += centerOfLine;
        _vertexBuffer[mIndex][vIndex + 3] += centerOfLine;
    }

    void SetTextMeshBuffers()
    {
        var tmpText = text.textInfo;
        for (int i = 0; i < tmpText.meshInfo.Length; i++)
        {
            // Each buffer becomes the sub-mesh's vertex array, and UpdateGeometry redraws that
            // mesh at index i.
            tmpText.meshInfo[i].mesh.vertices = _vertexBuffer[i];
            text.UpdateGeometry(tmpText.meshInfo[i].mesh, i);
        }
    }

    Vector3 Wobble(TMP_TextInfo textInfo, int characterIndex, float t)
    {
        // Each character is pushed 0.1 further along in time, and outside 0 to 1 there is no
        // shift. For example, index 2 at t 0.05 gives 0.25, so the offset is
        // sin(π/2)·16·(1−2^−2.5), about 13.2 units up. The last factor raises the amplitude from
        // 0.
        t += 0.1f * characterIndex;

        if (t < 0f || t > 1f) return Vector3.zero;

        return
            Vector3.up *
            Mathf.Sin(t * Mathf.PI * 2) * 16 *
            (1 - Mathf.Pow(2, -10 * t));
    }
}
