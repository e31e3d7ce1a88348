/*
 * Runs a login screen with username and password fields, a language selector, a sign-up link and a
 * close icon, inside content that can be dragged vertically. Show sizes the screen to the whole
 * canvas, copies that size into x, y, w and h, then builds the text fields from it, so Show must
 * run before Update or Paint touch tfUser and tfPass. Each frame, Update eases the scroll offset,
 * UpdateKey turns pointer input into presses and drags, and Paint draws with that offset. Valid
 * input goes to MelveLor.Instance.Login, and a chosen language returns through ActionLang, which
 * rebuilds the fields.
 */
using System;
using UnityEngine;

namespace MelveLor
{
    public class LoginBrarolinScr : MyScreen
    {
        private bool isErrorUserName;

        private bool isErrorPassword;

        /// <summary>
        /// Cleared while the language popup is open, so the language box is not painted; ActionLang
        /// sets it back when the popup calls it.
        /// </summary>
        public bool isPaintLang = true;

        private bool isShowLanguages;

        /// <summary>
        /// Set to 1 by a tap on the language box and cleared if the pointer goes down outside the
        /// box; the popup opens on release only if it is still 1.
        /// </summary>
        private int indexLang;

        private int indexSelectLang;

        public TField tfUser;

        public TField tfPass;

        /// <summary>
        /// Position and size stored by SetSize; InitPosition copies them into x, y, w and h.
        /// </summary>
        public int sizeW;

        public int sizeH;

        public int posX;

        public int posY;

        private int wLogo;

        private int hLogo;

        /// <summary>
        /// Current vertical scroll offset in pixels. It is subtracted in the scrolled hit tests and
        /// applied as a translate in Paint, and it moves toward cmtoY in whole-pixel steps.
        /// </summary>
        public float cmY;

        /// <summary>
        /// Scroll target set by dragging. While the pointer is held, it may go a quarter of the
        /// height past the range 0 to cmYLim.
        /// </summary>
        public float cmtoY;

        /// <summary>
        /// Remainder in sixteenths of a pixel, carried between moveCamera frames and kept between 0
        /// and 15.
        /// </summary>
        public float cmdY;

        public float cmvY;

        /// <summary>
        /// Largest resting scroll offset. It is zero when the screen is at least 600 pixels tall.
        /// </summary>
        public float cmYLim;

        public float vY;

        /// <summary>
        /// Set on drag release, so the next moveCamera pulls the target back into the range 0 to
        /// cmYLim once.
        /// </summary>
        private bool onOffScroll;

        public int indexRemember;

        /// <summary>
        /// Set to 1 while a tap on the login button is still held over it, which paints the label
        /// in the focus colour; 0 otherwise.
        /// </summary>
        public int indexLogin;

        public static LoginBrarolinScr me;

        /// <summary>
        /// When set, Paint shows messeageShow in place of any validation error.
        /// </summary>
        public bool isShowMesseageSV;

        private string messeageShow = string.Empty;

        /// <summary>
        /// True while a drag that began on an empty part of the screen is in progress.
        /// </summary>
        private bool isTrans;

        private bool isLogin;

        private bool isLanguages;

        /// <summary>
        /// Caret blink timer in seconds, shared by both fields; the caret shows while it is at
        /// least 0.5.
        /// </summary>
        private float time_Show;

        /// <summary>
        /// Centres a 500 by 720 area on the canvas and records it through SetSize; Show later
        /// replaces this with the full canvas size.
        /// </summary>
        public LoginBrarolinScr()
        {
            this.w = 500;
            this.h = 720;
            this.x = (CanvasBraroLin.w - this.w) / 2;
            this.y = (CanvasBraroLin.h - this.h) / 2;
            this.SetSize(this.x, this.y, this.w, this.h);
            this.wLogo = 200;
            this.hLogo = 200;
        }

        public static LoginBrarolinScr gI()
        {
            LoginBrarolinScr result;
            if (LoginBrarolinScr.me == null)
            {
                LoginBrarolinScr.me = new LoginBrarolinScr();
                result = LoginBrarolinScr.me;
            }
            else
            {
                result = LoginBrarolinScr.me;
            }
            return result;
        }

        /// <summary>
        /// Shows a server message without rebuilding the fields, so they keep their content. It
        /// calls base.Show directly, because the override would clear isShowMesseageSV and recreate
        /// the fields. tfUser and tfPass must already exist, as Update and Paint use them.
        /// </summary>
        public void ShowMesseage(string message)
        {
            this.isShowMesseageSV = true;
            this.isErrorUserName = false;
            this.isErrorPassword = false;
            this.messeageShow = message;
            base.Show();
        }

        /// <summary>
        /// Order matters here: SetSize stores the size, InitPosition copies it into x, y and w, and
        /// InitTF places the fields from those copied values.
        /// </summary>
        public override void Show()
        {
            this.isErrorUserName = false;
            this.isErrorPassword = false;
            this.isShowMesseageSV = false;
            this.SetSize(0, 0, CanvasBraroLin.w, CanvasBraroLin.h);
            this.InitPosition();
            this.InitTF();
            base.Show();
        }

        /// <summary>
        /// Stores a layout and resets both scroll values, so any current scroll is lost.
        /// </summary>
        public void SetSize(int x, int y, int w, int h)
        {
            this.posX = x;
            this.posY = y;
            this.sizeW = w;
            this.sizeH = h;
            this.cmY = (this.cmtoY = 0f);
            // Example: h = 720 gives 600 - 720 = -120, so cmYLim is 0 and nothing can stay
            // scrolled; h = 500 gives a limit of 100.
            this.cmYLim = ((600 - h <= 0) ? 0f : (600 - h));
        }

        /// <summary>
        /// Creates new field objects on every call, replacing the previous ones. With hLogo 200,
        /// the username field sits at y + 300 and the password field at y + 380, both 60 tall.
        /// Placeholder labels come from the current language, which is why ActionLang calls this
        /// after a language change.
        /// </summary>
        private void InitTF()
        {
            this.isErrorUserName = false;
            this.isErrorPassword = false;
            this.isShowMesseageSV = false;
            this.tfUser = new TField(MyLanguage.currentLang.username, LoginBrarolinScr.me, null);
            this.tfUser.setFocus(false);
            this.tfUser.showSubTextField = true;
            this.tfUser.autoScaleScreen = true;
            this.tfUser.setIputType(ipKeyboard.TEXT);
            this.tfUser.setMaxTextLenght(50);
            this.tfUser.x = this.x + 60;
            this.tfUser.width = this.w - 120;
            this.tfUser.y = this.y + 100 + this.hLogo;
            this.tfUser.height = 60;
            this.tfPass = new TField(MyLanguage.currentLang.password, LoginBrarolinScr.me, null);
            this.tfPass.setFocus(false);
            this.tfPass.showSubTextField = true;
            this.tfPass.autoScaleScreen = true;
            this.tfPass.setIputType(ipKeyboard.PASS);
            this.tfPass.setMaxTextLenght(50);
            this.tfPass.x = this.x + 60;
            // The password field is 90 pixels narrower than the username field.
            this.tfPass.width = this.w - 120 - 90;
            this.tfPass.y = this.y + 180 + this.hLogo;
            this.tfPass.height = 60;
        }

        public void InitPosition()
        {
            this.w = this.sizeW;
            this.h = this.sizeH;
            this.x = this.posX;
            this.y = this.posY;
        }

        public override void Update()
        {
            this.moveCamera();
            // Both fields receive the offset moveCamera just produced, truncated to an integer, so
            // they hold the same scroll as this frame's drawing.
            this.tfUser.cmY = (int)this.cmY;
            this.tfPass.cmY = (int)this.cmY;
            this.tfUser.Update();
            this.tfPass.Update();
        }

        /// <summary>
        /// Taps are tested in a fixed order, and the first match consumes the click by clearing
        /// isPointerClick. A tap inside the screen that hits no control starts a drag. The login
        /// and language controls act on release, not on the tap itself.
        /// </summary>
        public override void UpdateKey()
        {
            if (CanvasBraroLin.isPointerClick)
            {
                // Login button hit box: the button image size centred on (x + w/2, y + 385 +
                // hLogo), shifted up by cmY to match the scrolled drawing.
                if (CanvasBraroLin.IsPoint(this.x + this.w / 2 - ResGame.imgButton.w / 2, this.y + 310 + 90 + this.hLogo - 15 - ResGame.imgButton.h / 2 - this.cmY, ResGame.imgButton.w, ResGame.imgButton.h))
                {
                    CanvasBraroLin.isPointerClick = false;
                    this.indexLogin = 1;
                    this.isLogin = true;
                }
                else if (CanvasBraroLin.IsPoint(this.x + this.w - 34 - 120, this.y + 10 - this.cmY, 120f, 40f))
                {
                    // The language box at the top right, 120 by 40, shifted by cmY like the
                    // drawing.
                    CanvasBraroLin.isPointerClick = false;
                    this.isLanguages = true;
                    this.indexLang = 1;
                }
                else if (CanvasBraroLin.IsPoint(this.x + this.w / 2 - 80, this.y + 310 + 90 + this.hLogo - 30 + 90 - 15 - this.cmY, 160f, 60f))
                {
                    // The sign-up area, 160 by 60 and centred on x + w/2, opens the register
                    // screen at once rather than on release.
                    CanvasBraroLin.isPointerClick = false;
                    RegisterBrarolinScr.gI().Show();
                }
                else if (CanvasBraroLin.IsPoint(this.x + 10, this.y + 10, 60f, 60f))
                {
                    // The close icon is tested without cmY, because Paint draws it before the
                    // scroll translate.
                    CanvasBraroLin.isPointerClick = false;
                    Menu.Instance.startButton.SetActive(true);
                    this.Close();
                }
                else if (CanvasBraroLin.IsPoint(this.x, this.y, this.w, this.h))
                {
                    // Starts a drag, and the current pointer position becomes the reference for
                    // the first frame's delta.
                    this.isTrans = true;
                    CanvasBraroLin.isPointerClick = false;
                    CanvasBraroLin.pxL = CanvasBraroLin.px;
                    CanvasBraroLin.pyL = CanvasBraroLin.py;
                }
            }
            if (this.isLanguages)
            {
                // A press anywhere outside the box cancels the pending language tap.
                if (CanvasBraroLin.isPointerDown && !CanvasBraroLin.IsPoint(this.x + this.w - 34 - 120, this.y + 10 - this.cmY, 120f, 40f))
                {
                    this.indexLang = 0;
                }
                if (CanvasBraroLin.isPointerRelease)
                {
                    this.isLanguages = false;
                    CanvasBraroLin.isPointerRelease = false;
                    if (this.indexLang == 1)
                    {
                        this.indexLang = 0;
                        Out.Log("show select languages");
                        if (MyLanguage.sLang != null)
                        {
                            // The language box stays hidden until ActionLang runs; if no language
                            // list is loaded, the popup is not opened.
                            this.isPaintLang = false;
                            SelectLanguagesPopup.StartSelect(new LoginBrarolinScr.ActionLang());
                        }
                    }
                }
            }
            if (this.isTrans)
            {
                // Drag delta per frame: moving the pointer up gives a positive dragDelta, which scrolls
                // the content down.
                int dragDelta = CanvasBraroLin.pyL - CanvasBraroLin.py;
                CanvasBraroLin.pyL = CanvasBraroLin.py;
                this.vY += dragDelta;
                this.vY -= this.vY / 6f;
                // While the pointer is held the target follows the drag, with overscroll allowed.
                // Example: h = 720 permits cmtoY from -180 to cmYLim + 180.
                if (CanvasBraroLin.isPointerDown)
                {
                    this.cmtoY += dragDelta;
                    if (this.cmtoY < -this.h / 4)
                    {
                        this.cmtoY = -this.h / 4;
                    }
                    if (this.cmtoY > this.cmYLim + this.h / 4)
                    {
                        this.cmtoY = this.cmYLim + this.h / 4;
                    }
                }
                if (CanvasBraroLin.isPointerRelease)
                {
                    CanvasBraroLin.isPointerRelease = false;
                    this.isTrans = false;
                    // After release, the target snaps back into range on the next moveCamera.
                    this.onOffScroll = true;
                }
            }
            if (this.isLogin)
            {
                // Same cancel rule as the language box: a press outside the button clears
                // indexLogin, so the release does nothing.
                if (CanvasBraroLin.isPointerDown && !CanvasBraroLin.IsPoint(this.x + this.w / 2 - ResGame.imgButton.w / 2, this.y + 310 + 90 + this.hLogo - 15 - ResGame.imgButton.h / 2 - this.cmY, ResGame.imgButton.w, ResGame.imgButton.h))
                {
                    this.indexLogin = 0;
                }
                if (CanvasBraroLin.isPointerRelease)
                {
                    CanvasBraroLin.isPointerRelease = false;
                    this.isLogin = false;
                    if (this.indexLogin == 1)
                    {
                        this.indexLogin = 0;
                        this.isErrorUserName = false;
                        this.isErrorPassword = false;
                        this.isShowMesseageSV = false;
                        // Username checks run first and stop at the first failure, so at most one
                        // error flag is set. Length is measured on trimmed text: "  ab " trims to
                        // 2 characters and fails. CheckNameUser receives the untrimmed text.
                        if (this.tfUser.getText().Trim().Length < 3 || this.tfUser.getText().Trim().Length > 20 || !ResGame.CheckNameUser(this.tfUser.getText()))
                        {
                            this.isErrorUserName = true;
                        }
                        else if (this.tfPass.getText().Trim().Length < 3 || this.tfPass.getText().Trim().Length > 20)
                        {
                            this.isErrorPassword = true;
                        }
                        else
                        {
                            // The untrimmed text of both fields is sent.
                            MelveLor.Instance.Login(this.tfUser.getText(), this.tfPass.getText());
                        }
                    }
                }
            }
        }

        public override void Paint(MyGraphics g)
        {
            base.Paint(g);
            CanvasBraroLin.ResetTrans(g);
            g.setColor(ResGame.Black);
            ResGame.paintBackGroundRoom(g, this.x, this.y, this.w, this.h);
            // Drawn before setClip and translate, so the close icon does not scroll.
            g.drawScaleHigherImg(ResGame.closeButton, this.x + 10, this.y + 10, 60f, 60f, 0);
            g.setClip(this.x, this.y, this.w, this.h);
            // Everything drawn from here until paintTf is shifted up by cmY, matching the hit
            // tests in UpdateKey.
            g.translate(0f, -this.cmY);
            if (this.isPaintLang)
            {
                g.setColor(ResGame.LineColorGT);
                g.drawRect(this.x + this.w - 34 - 120, this.y + 10, 120f, 40f);
                g.drawImage(ResGame.imgButtonArrow, this.x + this.w - ResGame.imgButtonArrow.w - 44, this.y + 26, 0);
                CanvasBraroLin.fontBook16.DrawString(g, MyLanguage.currentLang.code.ToUpper(), this.x + this.w - 34 - 75, this.y + 20, 2, ResGame.LineColorGT, ResGame.LineColorGT, 0);
            }
            g.drawScaleHigherImg(ResGame.logo, this.x + this.w / 2 - 80, this.y + 50 + 40, 160f, 160f, 0);
            g.setColor(ResGame.LineColorGT);
            g.fillRect(this.x + 65, this.tfUser.y + this.tfUser.height - 5, this.w - 130, 2f);
            g.fillRect(this.x + 65, this.tfPass.y + this.tfPass.height - 5, this.w - 130, 2f);
            g.setColor(ResGame.White);
            string text = string.Empty;
            // Later checks overwrite earlier ones, so a server message wins over a password error,
            // and a password error wins over a username error.
            if (this.isErrorUserName)
            {
                text = MyLanguage.currentLang.msg_username;
            }
            if (this.isErrorPassword)
            {
                text = MyLanguage.currentLang.msg_password;
            }
            if (this.isShowMesseageSV)
            {
                text = this.messeageShow;
            }
            // Wraps the message to w - 120 pixels. Lines are drawn 30 pixels apart, starting at y
            // + 240 + hLogo, which is the bottom edge of the password field.
            string[] lines = CanvasBraroLin.fontBold17.splitFontBStrInLine(text, this.w - 120);
            for (int i = 0; i < lines.Length; i++)
            {
                CanvasBraroLin.fontBold17.DrawString(g, lines[i], this.x + 65, this.y + 250 + 40 + this.hLogo - 50 + i * 30, 0, ResGame.Brarolin, ResGame.Brarolin, 0);
            }
            g.drawImage(ResGame.imgButton, this.x + this.w / 2, this.y + 310 + 90 + this.hLogo - 15, 3);
            // A held tap (indexLogin 1) paints the label in the focus colour; otherwise it is
            // black.
            if (this.indexLogin == 0)
            {
                CanvasBraroLin.fontBook17.DrawString(g, MyLanguage.currentLang.login, this.x + this.w / 2, this.y + 310 + 90 + this.hLogo - 30, 2, ResGame.Black, ResGame.Black, 1);
            }
            else if (this.indexLogin == 1)
            {
                CanvasBraroLin.fontBook17.DrawString(g, MyLanguage.currentLang.login, this.x + this.w / 2, this.y + 310 + 90 + this.hLogo - 30, 2, ResGame.YellowFocus, ResGame.YellowFocus, 1);
            }
            CanvasBraroLin.fontBold16.DrawString(g, MyLanguage.currentLang.msg_donthaveaccount, this.x + this.w / 2, this.y + 310 + 90 + this.hLogo - 30 + 60, 2, ResGame.White, ResGame.White, 0);
            CanvasBraroLin.fontBold16.DrawString(g, MyLanguage.currentLang.signup, this.x + this.w / 2, this.y + 310 + 90 + this.hLogo - 30 + 90, 2, ResGame.Brarolin, ResGame.Brarolin, 0);
            this.paintTf(g, this.tfUser);
            this.paintTf(g, this.tfPass);
        }

        /// <summary>
        /// Resets the transform set by Paint and clips to the field's width over the full screen
        /// height, so text wider than the field is cut at its edges. It then reapplies the same cmY
        /// shift.
        /// </summary>
        private void paintTf(MyGraphics g, TField tf)
        {
            CanvasBraroLin.ResetTrans(g);
            g.setClip(tf.x, this.y, tf.width, this.h);
            g.translate(0f, -this.cmY);
            // The placeholder shows only when the trimmed text is empty; the text itself is drawn
            // either way.
            if (tf.paintedText.Trim().Length == 0)
            {
                CanvasBraroLin.fontBook17.DrawString(g, tf.sDefaust, TField.TEXT_GAP_X + tf.offsetX + tf.x, tf.y + tf.height / 2 - 13, 0, ResGame.LineColorGT, ResGame.LineColorGT, 0);
            }
            CanvasBraroLin.fontBook17.DrawString(g, tf.paintedText, TField.TEXT_GAP_X + tf.offsetX + tf.x, tf.y + tf.height / 2 - 13, 0, ResGame.LineColorGT, ResGame.LineColorGT, 0);
            // The caret is drawn only for a focused field while the on-screen keyboard is closed.
            if (tf.isFocused() && !ipKeyboard.isOpen())
            {
                // Blink cycle: starting from 1, the caret shows until the timer drops below 0.5,
                // then stays hidden until the timer reaches 0 and resets to 1. Because time_Show
                // starts at 0, the first frame resets it at once.
                this.time_Show -= Time.deltaTime;
                if (this.time_Show >= 0.5f)
                {
                    g.setColor(33768);
                    // Caret x is the width of the text before caretPos, found as width(prefix +
                    // "a") minus width("a"). The caret is 3 pixels wide and inset 16 pixels from
                    // the field's top and 12 from its bottom.
                    g.fillRect(TField.TEXT_GAP_X + tf.offsetX + tf.x + CanvasBraroLin.fontBook17.getWidth(tf.paintedText.Substring(0, tf.caretPos) + "a") - CanvasBraroLin.fontBook17.getWidth("a") - 1 + 1, tf.y + 14 + 2, 3f, tf.height - 28);
                    return;
                }
                if (this.time_Show <= 0f)
                {
                    this.time_Show = 1f;
                }
            }
        }

        /// <summary>
        /// Keys go to the username field if it is focused, otherwise to the password field; if
        /// neither is focused, they are dropped.
        /// </summary>
        public override void KeyPressed(int keyCode)
        {
            base.KeyPressed(keyCode);
            if (this.tfUser.isFocused())
            {
                this.tfUser.keyPressed(keyCode);
            }
            else if (this.tfPass.isFocused())
            {
                this.tfPass.keyPressed(keyCode);
            }
        }

        /// <summary>
        /// Eases cmY toward cmtoY in fixed point. Each frame adds four times the whole-pixel gap to
        /// cmdY, moves cmY by cmdY / 16 and keeps the remainder, so cmY covers about a quarter of
        /// the gap per frame.
        /// </summary>
        public void moveCamera()
        {
            // Runs once per release, pulling a target that overshot during the drag back to 0 or
            // to cmYLim cast to whole pixels.
            if (this.onOffScroll)
            {
                this.onOffScroll = false;
                if (this.cmtoY > this.cmYLim)
                {
                    this.cmtoY = (int)this.cmYLim;
                }
                if (this.cmtoY < 0f)
                {
                    this.cmtoY = 0f;
                }
            }
            if (this.cmY != this.cmtoY)
            {
                // Example: cmY 0 and cmtoY 100 give cmvY 400, then cmY 25 and cmdY 0. The next
                // frame gives 300, so cmY becomes 43 and cmdY 12. A gap of 1 adds 4 per frame, so
                // the last pixel is covered within four frames.
                this.cmvY = (int)(this.cmtoY - this.cmY) << 2;
                this.cmdY += this.cmvY;
                this.cmY += (int)this.cmdY >> 4;
                // Masking with 15 keeps the remainder between 0 and 15 even for negative sums,
                // because the right shift rounds toward negative infinity: -401 moves cmY by -26
                // and leaves 15.
                this.cmdY = (int)this.cmdY & 15;
            }
        }

        /// <summary>
        /// Callback given to SelectLanguagesPopup when UpdateKey opens it.
        /// </summary>
        private class ActionLang : IAction
        {
            public ActionLang()
            {
            }

            public void perform()
            {
                // The selection is applied only when a list exists, the index is not negative and
                // that entry is non-null; otherwise the current language stays.
                if (MyLanguage.sLang != null && SelectLanguagesPopup.gI().indexSelect >= 0 && MyLanguage.sLang[SelectLanguagesPopup.gI().indexSelect] != null)
                {
                    MyLanguage.currentLang = MyLanguage.sLang[SelectLanguagesPopup.gI().indexSelect];
                }
                // These run whatever the outcome, so the language box reappears and both fields
                // are recreated with labels in the current language.
                LoginBrarolinScr.gI().isPaintLang = true;
                LoginBrarolinScr.gI().InitTF();
            }
        }
    }
}
