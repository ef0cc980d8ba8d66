// Stand-in for TextMesh Pro's text info (TMPro): what a text component built from its string — the
// characters with their quads, the lines, and the mesh per material — and the flags of
// UpdateVertexData.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        /// <summary>One entry per character; the array is at least as long as the source string.</summary>
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public int lineCount;
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public struct TMP_CharacterInfo
    {
        /// <summary>True for a character that has a quad: not white space and within maxVisibleCharacters.</summary>
        public bool isVisible;
        public int materialReferenceIndex;
        /// <summary>The first of the character's four vertices (bottom left, top left, top right, bottom right).</summary>
        public int vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public float scale;
    }

    public struct TMP_LineInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
    }

    [System.Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, All = 255 }
}
