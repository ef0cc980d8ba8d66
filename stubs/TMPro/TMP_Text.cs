// Stand-in for TextMesh Pro's text components (TMPro): TMP_Text with TextMeshProUGUI (UI text) and
// TextMeshPro (world text). The text keeps its string, colour and maxVisibleCharacters and builds its
// text info from the string it holds: the characters (rich text tags left out), lines split at line
// feeds, and one quad per shown character laid out in a plain fixed-width font from the top left of
// its rectangle. The info is rebuilt by ForceMeshUpdate and, after a change, at the end of the frame
// (as the engine regenerates text before drawing); each rebuild raises TEXT_CHANGED_EVENT.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        // the plain font: every character has the same advance
        const float Advance = 18f;
        const float GlyphHeight = 28f;
        const float LineHeight = 40f;
        static readonly Regex RichTextTag = new Regex(@"\G</?(?:[A-Za-z][A-Za-z0-9\-]*|#[0-9A-Fa-f]{3,8})(?:=[^<>]*)?>");

        [SerializeField] string textValue = "";
        [SerializeField] int maxVisible = 99999;
        TMP_TextInfo info;
        Mesh mesh;
        bool dirty = true;

        public string text
        {
            get => textValue;
            set
            {
                value = value ?? "";
                if (value == textValue) return;
                textValue = value;
                dirty = true;
            }
        }

        public int maxVisibleCharacters
        {
            get => maxVisible;
            set
            {
                if (value == maxVisible) return;
                maxVisible = value;
                dirty = true;
            }
        }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (info == null) Generate();
                return info;
            }
        }

        public void SetText(StringBuilder sourceText) => text = sourceText.ToString();
        public void SetCharArray(char[] sourceText, int start, int length) => text = new string(sourceText, start, length);

        public void ForceMeshUpdate() => Generate();

        /// <summary>Hands the vertices of the text info to the meshes.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            if ((flags & TMP_VertexDataUpdateFlags.Vertices) == 0) return;
            foreach (var m in textInfo.meshInfo)
                if (m.mesh != null) m.mesh.vertices = (Vector3[])m.vertices.Clone();
        }

        /// <summary>Makes the given mesh the geometry shown for that sub-mesh of the text.</summary>
        public void UpdateGeometry(Mesh mesh, int index)
        {
            var meshes = textInfo.meshInfo;
            if (index >= 0 && index < meshes.Length) meshes[index].mesh = mesh;
        }

        // the engine regenerates changed text before the frame is drawn
        void LateUpdate()
        {
            if (dirty) Generate();
        }

        void Generate()
        {
            dirty = false;
            string source = textValue;
            var characters = new List<char>(source.Length);
            for (int i = 0; i < source.Length; i++)
            {
                if (source[i] == '<')
                {
                    var tag = RichTextTag.Match(source, i);
                    if (tag.Success) { i += tag.Length - 1; continue; }
                }
                characters.Add(source[i]);
            }

            var rect = transform is RectTransform rt ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            var result = new TMP_TextInfo { characterInfo = new TMP_CharacterInfo[Math.Max(source.Length, 1)] };
            var lines = new List<TMP_LineInfo>();
            var vertices = new List<Vector3>();
            float x = rect.xMin, baseline = rect.yMax - GlyphHeight;
            int lineStart = 0;
            for (int i = 0; i < characters.Count; i++)
            {
                char c = characters[i];
                float advance = c == '\n' || c == '\r' ? 0f : c == '\t' ? Advance * 4f : Advance;
                var ci = new TMP_CharacterInfo
                {
                    bottomLeft = new Vector3(x, baseline, 0f),
                    topRight = new Vector3(x + advance, baseline + GlyphHeight, 0f),
                    scale = 1f,
                    materialReferenceIndex = 0,
                    isVisible = !char.IsWhiteSpace(c) && i < maxVisible,
                };
                if (ci.isVisible)
                {
                    ci.vertexIndex = vertices.Count;
                    vertices.Add(ci.bottomLeft);
                    vertices.Add(new Vector3(ci.bottomLeft.x, ci.topRight.y, 0f));
                    vertices.Add(ci.topRight);
                    vertices.Add(new Vector3(ci.topRight.x, ci.bottomLeft.y, 0f));
                }
                result.characterInfo[i] = ci;
                x += advance;
                if (c == '\n')
                {
                    lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = i });
                    lineStart = i + 1;
                    x = rect.xMin;
                    baseline -= LineHeight;
                }
            }
            if (lineStart < characters.Count)
                lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = characters.Count - 1 });

            if (mesh == null) mesh = new Mesh();
            var meshVertices = vertices.ToArray();
            mesh.vertices = (Vector3[])meshVertices.Clone();
            result.lineInfo = lines.ToArray();
            result.lineCount = lines.Count;
            result.meshInfo = new[] { new TMP_MeshInfo { vertices = meshVertices, mesh = mesh } };
            info = result;
            TMPro_EventManager.TEXT_CHANGED_EVENT.Raise(this);
        }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    /// <summary>Events that TextMesh Pro raises for every text.</summary>
    public static class TMPro_EventManager
    {
        /// <summary>Raised with the text object each time a text's info and mesh are rebuilt.</summary>
        public static readonly TMP_TextChangedEvent TEXT_CHANGED_EVENT = new TMP_TextChangedEvent();
    }

    public sealed class TMP_TextChangedEvent
    {
        readonly List<Action<UnityEngine.Object>> listeners = new List<Action<UnityEngine.Object>>();
        public void Add(Action<UnityEngine.Object> listener) => listeners.Add(listener);
        public void Remove(Action<UnityEngine.Object> listener) => listeners.Remove(listener);
        internal void Raise(UnityEngine.Object obj) { foreach (var l in listeners.ToArray()) l(obj); }
    }
}
