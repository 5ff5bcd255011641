// Stand-in for the Unity editor's tools (UnityEditor.Tools): the layer locks and eyes of the editor's layer menu,
// as bit masks of layers; all visible and none locked when the player starts.
namespace UnityEditor
{
    public static class Tools
    {
        public static int lockedLayers { get; set; }
        public static int visibleLayers { get; set; } = -1;
    }
}
