namespace MelveLor
{
    /// <summary>
    /// A one-line text field: a tap inside focuses it (one focused field at a time), typed
    /// characters go in at the caret up to the max length, 8 deletes before the caret, 13 runs the
    /// keyboard action. Password fields paint one '*' per character.
    /// </summary>
    public class TField
    {
        public static int TEXT_GAP_X = 10;

        private static TField focused;

        public string sDefaust;

        public bool showSubTextField;

        public bool autoScaleScreen;

        public int x;

        public int y;

        public int width;

        public int height;

        public int cmY;

        public int caretPos;

        public int offsetX;

        public string paintedText = string.Empty;

        private string text = string.Empty;

        private int inputType = ipKeyboard.TEXT;

        private int maxLength = 500;

        private IKbAction kbAction;

        public TField(string sDefault, IChatable parent, IKbAction kbAction = null)
        {
            sDefaust = sDefault ?? string.Empty;
            this.kbAction = kbAction;
        }

        public void setFocus(bool focus)
        {
            if (focus)
            {
                focused = this;
            }
            else if (focused == this)
            {
                focused = null;
            }
        }

        public bool isFocused()
        {
            return focused == this;
        }

        public void setIputType(int type)
        {
            inputType = type;
            Refresh();
        }

        public void setMaxTextLenght(int max)
        {
            maxLength = max;
        }

        public string getText()
        {
            return text;
        }

        /// <summary>A press inside the field focuses it and puts the caret at the end; a press elsewhere unfocuses it.</summary>
        public void Update()
        {
            if (!CanvasBraroLin.isPointerClick)
            {
                return;
            }
            bool inside = CanvasBraroLin.IsPoint(x, y - cmY, width, height);
            if (inside && !isFocused())
            {
                caretPos = text.Length;
                Refresh();
            }
            setFocus(inside);
        }

        public void keyPressed(int keyCode)
        {
            if (keyCode == 8)
            {
                if (caretPos > 0)
                {
                    text = text.Remove(caretPos - 1, 1);
                    caretPos--;
                }
            }
            else if (keyCode == 13)
            {
                if (kbAction != null)
                {
                    kbAction.perform(text);
                }
            }
            else if (keyCode >= 32 && keyCode != 127 && text.Length < maxLength)
            {
                text = text.Insert(caretPos, ((char)keyCode).ToString());
                caretPos++;
            }
            Refresh();
        }

        /// <summary>Rebuilds the painted text and scrolls it so the caret stays inside the field.</summary>
        private void Refresh()
        {
            paintedText = inputType == ipKeyboard.PASS ? new string('*', text.Length) : text;
            if (caretPos > text.Length)
            {
                caretPos = text.Length;
            }
            int caretX = CanvasBraroLin.fontBook17.getWidth(paintedText.Substring(0, caretPos));
            int room = width - 2 * TEXT_GAP_X;
            if (caretX <= room || room <= 0)
            {
                offsetX = 0;
            }
            else if (caretX + offsetX > room || caretX + offsetX < 0)
            {
                offsetX = room - caretX;
            }
        }
    }
}
