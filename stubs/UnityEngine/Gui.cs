// Stand-in for the Unity engine's immediate-mode GUI and gizmos (GUI, Gizmos): nothing is drawn;
// OnGUI runs once a frame, and a GUI.Button answers true on the frame the host clicks its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly HashSet<string> clicks = new HashSet<string>();
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) => clicks.Remove(text);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
