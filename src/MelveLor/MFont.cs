using System.Collections.Generic;
using UnityEngine;

namespace MelveLor
{
    /// <summary>
    /// An SDK font of one size and weight. Lines are 26 pixels high; a Latin character is about
    /// half the size wide and a CJK one the full size.
    /// </summary>
    public class MFont
    {
        private int size;

        private bool bold;

        public MFont(int size, bool bold)
        {
            this.size = size;
            this.bold = bold;
        }

        /// <summary>Align 0 = left of x, 1 = right of x, 2 = centred on x. c2 (outline) and flag are not drawn.</summary>
        public void DrawString(MyGraphics g, string s, int x, int y, int align, Color c1, Color c2, int flag = 0)
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            int wd = getWidth(s);
            if (align == 2)
            {
                x -= wd / 2;
            }
            else if (align == 1)
            {
                x -= wd;
            }
            g.Text(s, x, y, wd, 26, c1);
        }

        public int getWidth(string s)
        {
            int wd = 0;
            foreach (char c in s)
            {
                wd += c >= 0x2E80 ? size : size / 2 + (bold ? 1 : 0);
            }
            return wd;
        }

        /// <summary>Word-wraps to maxWidth; a word wider than that is broken between characters.</summary>
        public string[] splitFontBStrInLine(string text, int maxWidth)
        {
            List<string> lines = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return lines.ToArray();
            }
            string line = string.Empty;
            foreach (string word in text.Split(' '))
            {
                string next = line.Length == 0 ? word : line + " " + word;
                if (getWidth(next) <= maxWidth)
                {
                    line = next;
                    continue;
                }
                if (line.Length > 0)
                {
                    lines.Add(line);
                }
                line = string.Empty;
                foreach (char c in word)
                {
                    if (line.Length > 0 && getWidth(line + c) > maxWidth)
                    {
                        lines.Add(line);
                        line = string.Empty;
                    }
                    line += c;
                }
            }
            if (line.Length > 0)
            {
                lines.Add(line);
            }
            return lines.ToArray();
        }
    }
}
