// Stand-in for UnityEngine.UI's LayoutRebuilder: there is no layout pass, so a rebuild does nothing.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
