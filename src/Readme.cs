/*
 * Asset holding an icon, a title, a subtitle and sections, each with heading, text, link text and
 * URL.
 */
using System;
using UnityEngine;

public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public string titlesub;
    public Section[] sections;
    public bool loadedLayout;
    public float iconMaxWidth = 128f;

    [Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
