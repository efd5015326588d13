// Stand-in for UnityEngine.Texture2D: pixels kept in memory; Apply uploads nothing.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] m_Pixels = new Color[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        Texture2D() { }

        /// <summary>Coordinates outside the texture repeat or clamp by its wrap mode, as Unity's GetPixel.</summary>
        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return y * width + x;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (m_Pixels.Length > 0)
            {
                m_Pixels[Index(x, y)] = color;
            }
        }

        public Color GetPixel(int x, int y) { return m_Pixels.Length > 0 ? m_Pixels[Index(x, y)] : new Color(0f, 0f, 0f, 0f); }

        public void Apply() { }
    }
}
