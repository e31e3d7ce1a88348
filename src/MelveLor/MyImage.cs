using UnityEngine;

namespace MelveLor
{
    /// <summary>An SDK image: a texture and its natural size in canvas pixels.</summary>
    public class MyImage
    {
        public int w;

        public int h;

        public Texture2D texture;

        public MyImage(string name, int w, int h)
        {
            this.w = w;
            this.h = h;
            texture = new Texture2D(w, h);
            texture.name = name;
        }
    }
}
