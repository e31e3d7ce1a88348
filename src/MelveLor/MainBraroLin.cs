/*
 * Awake builds the drawing context, loads the images and languages before any frame runs. Each
 * Update then turns Unity input into canvas coordinates and one-frame flags, routes typed keys,
 * and runs either the popup or the screen. Click and release flags are set here and cleared at the
 * end of the same Update, so only code running inside that Update sees them. OnGUI paints the
 * screen first and the popup over it, so the popup always covers the screen.
 */
using UnityEngine;

namespace MelveLor
{
    /// <summary>
    /// Drives the SDK screens: each frame turns the mouse and keyboard into the canvas pointer
    /// flags and key presses, runs the language popup when it is open, else the current screen's
    /// Update then UpdateKey; OnGUI paints the screen and the popup.
    /// </summary>
    public class MainBraroLin : MonoBehaviour
    {
        private MyGraphics g;

        void Awake()
        {
            g = new MyGraphics();
            ResGame.LoadImages();
            MyLanguage.Init();
        }

        void Update()
        {
            Vector3 m = Input.mousePosition;
            // Scales window pixels to the 1280x720 canvas and truncates; in a 1920x1080 window,
            // mouse x 960 becomes 960*1280/1920 = 640.
            CanvasBraroLin.px = (int)(m.x * CanvasBraroLin.w / Screen.width);
            // Unity's mouse origin is bottom-left, so y is flipped to match the canvas's top-left
            // origin.
            CanvasBraroLin.py = (int)((Screen.height - m.y) * CanvasBraroLin.h / Screen.height);
            if (Input.GetMouseButtonDown(0))
            {
                CanvasBraroLin.isPointerClick = true;
                CanvasBraroLin.isPointerDown = true;
            }
            else
            {
                CanvasBraroLin.isPointerDown = Input.GetMouseButton(0);
            }
            if (Input.GetMouseButtonUp(0))
            {
                CanvasBraroLin.isPointerRelease = true;
                // A release clears isPointerDown in the same frame, even when the press and
                // release came together.
                CanvasBraroLin.isPointerDown = false;
            }
            string typed = Input.inputString ?? string.Empty;
            foreach (char c in typed)
            {
                // Both newline characters become key 13, so Enter reaches screens as one code.
                Key(c == '\n' || c == '\r' ? 13 : c);
            }
            // Sends Backspace from the key state only when inputString did not already carry '\b',
            // so one press is never delivered twice.
            if (Input.GetKeyDown(KeyCode.Backspace) && typed.IndexOf('\b') < 0)
            {
                Key(8);
            }
            if (Input.GetKeyDown(KeyCode.Return) && typed.IndexOf('\n') < 0 && typed.IndexOf('\r') < 0)
            {
                Key(13);
            }
            SelectLanguagesPopup popup = SelectLanguagesPopup.gI();
            if (popup.isShow)
            {
                popup.UpdateKey();
            }
            else if (CanvasBraroLin.currentScreen != null)
            {
                CanvasBraroLin.currentScreen.Update();
                // Update may have cleared the current screen, so it is checked again before
                // UpdateKey.
                if (CanvasBraroLin.currentScreen != null)
                {
                    CanvasBraroLin.currentScreen.UpdateKey();
                }
            }
            CanvasBraroLin.isPointerClick = false;
            CanvasBraroLin.isPointerRelease = false;
        }

        private void Key(int code)
        {
            // While the popup is open, typed keys are dropped instead of reaching the screen
            // underneath.
            if (!SelectLanguagesPopup.gI().isShow && CanvasBraroLin.currentScreen != null)
            {
                CanvasBraroLin.currentScreen.KeyPressed(code);
            }
        }

        void OnGUI()
        {
            if (CanvasBraroLin.currentScreen != null)
            {
                CanvasBraroLin.currentScreen.Paint(g);
            }
            if (SelectLanguagesPopup.gI().isShow)
            {
                SelectLanguagesPopup.gI().Paint(g);
            }
            // GUI.color keeps the last draw's tint, so it is reset to avoid tinting later GUI
            // code.
            GUI.color = Color.white;
        }
    }
}
