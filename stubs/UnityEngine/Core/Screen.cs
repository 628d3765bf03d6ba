// Stand-in for UnityEngine's Screen: a size the host sets (portrait phone by default).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;

        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
    }
}
