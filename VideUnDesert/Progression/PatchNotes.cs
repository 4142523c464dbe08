/*
 * Serialized data for the patch notes: an asset holding a version, a title and a set of tabs, each
 * with a picture, text lines, instructions and a horizontal focus for the picture. Nothing here
 * behaves or validates.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    // What one tab of the notes is about.
    [System.Serializable]
    public sealed class PatchNote
    {
        public string tab;
        public string title;
        public Sprite picture;
        [TextArea] public string[] lines;
        [TextArea] public string howTo;
        // Where the picture points, between the left (0) and the right (1) edge.
        public float focus = 0.5f;
    }

    // The notes that were shown when this build last changed.
    public sealed class PatchNotesConfig : ScriptableObject
    {
        public string version;
        public string title;
        public PatchNote[] notes;
    }
}
