/*
 * Draws in canvas coordinates inside OnGUI, because it calls UnityEngine.GUI. Every draw goes
 * through Clip, which adds the translation and intersects the result with the clip rectangle. Clip
 * then scales the rectangle to the window and skips the draw when nothing is left. Reset restores
 * no translation and a clip of the whole canvas. Text and images keep the colour set by setColor.
 */
using System;
using UnityEngine;

namespace MelveLor
{
    /// <summary>
    /// Draws in canvas pixels through UnityEngine.GUI, scaled to the screen. Keeps the current
    /// colour, the translation and the clip rectangle (in untranslated canvas pixels).
    /// </summary>
    public class MyGraphics
    {
        private Color color = Color.white;

        private float tx, ty;

        private float cx, cy, cw, ch;

        public MyGraphics()
        {
            Reset();
        }

        internal void Reset()
        {
            tx = ty = 0f;
            cx = cy = 0f;
            // Defaults the clip to the whole canvas, so nothing is cut until setClip is called.
            cw = CanvasBraroLin.w;
            ch = CanvasBraroLin.h;
        }

        public void setColor(Color c)
        {
            color = c;
        }

        /// <summary>0xRRGGBB.</summary>
        public void setColor(int rgb)
        {
            // Alpha is always 1; for example 0xFF8000 gives red 1, green 128/255 ≈ 0.502 and blue
            // 0.
            color = new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, 1f);
        }

        public void translate(float dx, float dy)
        {
            tx += dx;
            ty += dy;
        }

        public void setClip(float x, float y, float w, float h)
        {
            // Stores the clip with the current translation applied, so a later translate does not
            // move it.
            cx = x + tx;
            cy = y + ty;
            cw = w;
            ch = h;
        }

        public void fillRect(float x, float y, float w, float h)
        {
            // The 1x1 fill texture is stretched over the rectangle and tinted with the current
            // colour.
            Texture(ResGame.fill.texture, x, y, w, h, color);
        }

        public void drawRect(float x, float y, float w, float h)
        {
            Texture(ResGame.frame.texture, x, y, w, h, color);
        }

        /// <summary>Anchor 0 = top-left, 3 = centred on x, y.</summary>
        public void drawImage(MyImage img, float x, float y, int anchor = 0)
        {
            drawScaleHigherImg(img, x, y, img.w, img.h, anchor);
        }

        public void drawScaleHigherImg(MyImage img, float x, float y, float w, float h, int anchor)
        {
            if (anchor == 3)
            {
                // Only anchor 3 shifts the image by half its size; every other value draws from
                // the top-left.
                x -= w / 2f;
                y -= h / 2f;
            }
            Texture(img.texture, x, y, w, h, Color.white);
        }

        internal void Text(string s, float x, float y, float w, float h, Color c)
        {
            Rect r;
            if (Clip(x, y, w, h, out r))
            {
                // GUI.color stays set after this call, which is why MainBraroLin.OnGUI resets it.
                GUI.color = c;
                GUI.Label(r, s);
            }
        }

        private void Texture(Texture tex, float x, float y, float w, float h, Color c)
        {
            Rect r;
            if (Clip(x, y, w, h, out r))
            {
                GUI.color = c;
                GUI.DrawTexture(r, tex);
            }
        }

        private bool Clip(float x, float y, float w, float h, out Rect r)
        {
            x += tx;
            y += ty;
            // Example: with no translation and a full-canvas clip, x 1200 and w 200 give x2 =
            // min(1400, 1280) = 1280. That leaves a width of 80, which in a 1920-wide window
            // becomes x 1800 and width 120.
            float x2 = Math.Min(x + w, cx + cw);
            float y2 = Math.Min(y + h, cy + ch);
            x = Math.Max(x, cx);
            y = Math.Max(y, cy);
            float sx = Screen.width / (float)CanvasBraroLin.w;
            float sy = Screen.height / (float)CanvasBraroLin.h;
            r = new Rect(x * sx, y * sy, (x2 - x) * sx, (y2 - y) * sy);
            // An empty or negative intersection returns false, and the caller draws nothing.
            return x2 > x && y2 > y;
        }
    }
}
