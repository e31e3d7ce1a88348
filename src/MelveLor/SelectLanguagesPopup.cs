/*
 * Keeps one shared instance from gI. StartSelect sizes it from MyLanguage.sLang, so it needs
 * MyLanguage.Init first, and then shows it. While isShow is true, MainBraroLin calls UpdateKey in
 * place of the current screen's update and paints the popup over that screen.
 */
namespace MelveLor
{
    /// <summary>
    /// An overlay over the current screen listing MyLanguage.sLang, one 60-pixel row each,
    /// centred on the canvas. A press on a row picks it (indexSelect), a press outside cancels
    /// (indexSelect = -1); either way the popup closes and runs the action.
    /// </summary>
    public class SelectLanguagesPopup : MyScreen
    {
        private const int ROW_H = 60;

        private static SelectLanguagesPopup me;

        public int indexSelect = -1;

        internal bool isShow;

        private IAction action;

        public static SelectLanguagesPopup gI()
        {
            if (me == null)
            {
                me = new SelectLanguagesPopup();
            }
            return me;
        }

        public static void StartSelect(IAction action)
        {
            SelectLanguagesPopup p = gI();
            p.action = action;
            p.indexSelect = -1;
            p.w = 300;
            // With two languages this gives h = 120, x = (1280 - 300) / 2 = 490 and y = (720 -
            // 120) / 2 = 300.
            p.h = ROW_H * MyLanguage.sLang.Length;
            p.x = (CanvasBraroLin.w - p.w) / 2;
            p.y = (CanvasBraroLin.h - p.h) / 2;
            p.isShow = true;
        }

        public override void UpdateKey()
        {
            if (!CanvasBraroLin.isPointerClick)
            {
                return;
            }
            // Clears the click so code run later this frame, including the action, does not see it
            // again.
            CanvasBraroLin.isPointerClick = false;
            // Example: py 370 with y 300 gives (370 - 300) / 60 = 1, the second language. IsPoint
            // excludes y + h, so the index stays below sLang.Length.
            indexSelect = CanvasBraroLin.IsPoint(x, y, w, h) ? (CanvasBraroLin.py - y) / ROW_H : -1;
            // Closes before the action runs, so the action can reopen the popup with StartSelect.
            isShow = false;
            if (action != null)
            {
                action.perform();
            }
        }

        public override void Paint(MyGraphics g)
        {
            // Clears any translation or clip the screen left, so the popup draws in plain canvas
            // coordinates.
            CanvasBraroLin.ResetTrans(g);
            g.setColor(ResGame.Black);
            g.fillRect(x, y, w, h);
            for (int i = 0; i < MyLanguage.sLang.Length; i++)
            {
                MyLanguage lang = MyLanguage.sLang[i];
                UnityEngine.Color c = lang == MyLanguage.currentLang ? ResGame.YellowFocus : ResGame.White;
                g.setColor(ResGame.LineColorGT);
                g.drawRect(x, y + i * ROW_H, w, ROW_H);
                // Align 2 centres each name on the row's middle, x + w / 2.
                CanvasBraroLin.fontBold17.DrawString(g, lang.name, x + w / 2, y + i * ROW_H + 17, 2, c, c, 0);
            }
        }
    }
}
