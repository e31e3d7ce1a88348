namespace MelveLor
{
    /// <summary>
    /// The SDK's virtual canvas (origin top-left, y down): its size, the screen it shows, the
    /// pointer in canvas pixels with this frame's press and release, and the fonts.
    /// </summary>
    public static class CanvasBraroLin
    {
        public static int w = 1280;

        public static int h = 720;

        public static MyScreen currentScreen;

        public static int px;

        public static int py;

        public static int pxL;

        public static int pyL;

        public static bool isPointerClick;

        public static bool isPointerDown;

        public static bool isPointerRelease;

        public static MFont fontBook16 = new MFont(16, false);

        public static MFont fontBook17 = new MFont(17, false);

        public static MFont fontBold16 = new MFont(16, true);

        public static MFont fontBold17 = new MFont(17, true);

        public static bool IsPoint(float x, float y, float w, float h)
        {
            return px >= x && px < x + w && py >= y && py < y + h;
        }

        public static void ResetTrans(MyGraphics g)
        {
            g.Reset();
        }
    }
}
