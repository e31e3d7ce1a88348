/*
 * Holds the colours and images the SDK screens share. LoadImages creates each image once, as a
 * blank texture of its real size, and uses logo being set as its guard. MyGraphics draws fillRect
 * and drawRect with the fill and frame images. LoadImages must therefore run before any painting,
 * which MainBraroLin.Awake ensures.
 */
using UnityEngine;

namespace MelveLor
{
    /// <summary>The SDK screens' colours and images (blank textures of the real sizes).</summary>
    public static class ResGame
    {
        public static Color Black = new Color(0f, 0f, 0f, 1f);

        public static Color White = new Color(1f, 1f, 1f, 1f);

        public static Color Brarolin = new Color(1f, 0.45f, 0.1f, 1f);

        public static Color LineColorGT = new Color(0.6f, 0.6f, 0.6f, 1f);

        public static Color YellowFocus = new Color(1f, 0.85f, 0f, 1f);

        public static MyImage logo;

        public static MyImage closeButton;

        public static MyImage imgButton;

        public static MyImage imgButtonArrow;

        internal static MyImage fill;

        internal static MyImage frame;

        internal static void LoadImages()
        {
            // A second call returns early because logo is already set.
            if (logo != null)
            {
                return;
            }
            logo = new MyImage("brarolin_logo", 200, 200);
            closeButton = new MyImage("close_button", 60, 60);
            imgButton = new MyImage("button", 400, 60);
            imgButtonArrow = new MyImage("arrow_down", 24, 24);
            fill = new MyImage("fill", 1, 1);
            frame = new MyImage("frame", 3, 3);
        }

        /// <summary>Letters, digits and underscore only.</summary>
        public static bool CheckNameUser(string name)
        {
            foreach (char c in name)
            {
                // Only ASCII letters, digits and underscore pass, so accented letters fail and an
                // empty name returns true.
                if (!(c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '_'))
                {
                    return false;
                }
            }
            return true;
        }

        public static void paintBackGroundRoom(MyGraphics g, int x, int y, int w, int h)
        {
            // Paints with whatever colour is already set on g.
            g.fillRect(x, y, w, h);
        }
    }
}
