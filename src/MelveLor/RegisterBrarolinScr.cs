/*
 * A full-screen sign-up screen, reached through a lazily created singleton. Show sizes the screen
 * to the canvas, resets the scroll and rebuilds the text fields; each frame Update eases the
 * scroll offset and passes it to the fields, and UpdateKey turns pointer input into clicks, drags
 * and sign-up checks. The language box and the sign-up button act only after a press and then a
 * release: a click arms a flag and sets a highlight index, a pointer-down outside the target
 * clears the index, and the release acts only if the index is still 1. Paint reads the error flags
 * set in UpdateKey to choose the one message it shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelveLor
{
	public class RegisterBrarolinScr : MyScreen
	{
		/// <summary>
		/// Callback handed to the language popup. It applies the chosen language only when the
		/// selected index is not negative and the entry is not null. It then rebuilds the fields so
		/// their placeholder labels follow the current language, and shows the language box again.
		/// </summary>
		private class ActionLang : IAction
		{
			public void perform()
			{
				if (MyLanguage.sLang != null && SelectLanguagesPopup.gI().indexSelect >= 0 && MyLanguage.sLang[SelectLanguagesPopup.gI().indexSelect] != null)
				{
					MyLanguage.currentLang = MyLanguage.sLang[SelectLanguagesPopup.gI().indexSelect];
				}
				RegisterBrarolinScr.gI().InitTF();
				RegisterBrarolinScr.gI().isPaintLang = true;
			}
		}

		public int indexAgreeTermsOfService;

		/// <summary>
		/// 1 while the sign-up button is pressed and armed, which makes Paint draw its label in the
		/// focus colour; 0 otherwise.
		/// </summary>
		public int indexSignUp;

		/// <summary>
		/// The sizeW, sizeH, posX and posY fields hold the rectangle recorded by SetSize, which
		/// InitPosition later copies into x, y, w and h.
		/// </summary>
		public int sizeW;

		public int sizeH;

		public int posX;

		public int posY;

		private int wlogo;

		private int hlogo;

		/// <summary>
		/// cmY is the applied scroll offset, and cmtoY is the target that moveCamera eases cmY
		/// toward.
		/// </summary>
		public float cmY;

		public float cmtoY;

		/// <summary>
		/// Carries the sub-step remainder, in sixteenths of a pixel, from one moveCamera frame to
		/// the next.
		/// </summary>
		public float cmdY;

		public float cmvY;

		/// <summary>
		/// The largest scroll target allowed once a drag ends; it is 0 when the screen is 700 or
		/// more pixels tall.
		/// </summary>
		public float cmYLim;

		public float vY;

		/// <summary>
		/// Set when a drag ends, so that the next moveCamera call pulls the target back into the
		/// range 0 to cmYLim.
		/// </summary>
		private bool onOffScroll;

		/// <summary>
		/// Only one of these validation flags is set per attempt, because the sign-up checks return
		/// at the first failure.
		/// </summary>
		private bool isErrorUserName;

		private bool isErrorPass;

		private bool isInCorrectPass;

		private bool isAgreeTerms;

		public static RegisterBrarolinScr me;

		public TField tfUser;

		public TField tfPass;

		public TField tfConfirmPass;

		public TField tfEmail;

		public TField tfRefferal;

		private string messeageShow = string.Empty;

		public bool isShowMesseageSV;

		/// <summary>
		/// True while a drag that began inside the screen is in progress.
		/// </summary>
		private bool isTrans;

		private bool isRegister;

		private bool isLanguages;

		private int indexLang;

		public bool isPaintLang = true;

		public string curNameCountry = string.Empty;

		public string curCodeContry = string.Empty;

		/// <summary>
		/// Caret blink timer shared by all fields. The caret shows while the timer is at or above
		/// 0.5, and the timer is reset to 1 once it reaches 0.
		/// </summary>
		private float time_Show;

		private List<CountryBraroLin> listCountry;

		/// <summary>
		/// InitCountry must run first, because the next lines read the first entry to set the
		/// default country. The 500 by 720 box is centered on the canvas, so a 1280 by 720 canvas
		/// gives x = 390 and y = 0.
		/// </summary>
		public RegisterBrarolinScr()
		{
			InitCountry();
			curNameCountry = listCountry[0].countryName;
			curCodeContry = listCountry[0].countryCode;
			w = 500;
			h = 720;
			x = (CanvasBraroLin.w - w) / 2;
			y = (CanvasBraroLin.h - h) / 2;
			wlogo = 200;
			hlogo = 200;
			SetSize(x, y, w, h);
		}

		/// <summary>
		/// Later calls return the same instance, and InitTF passes this static instance to each
		/// field as its owner.
		/// </summary>
		public static RegisterBrarolinScr gI()
		{
			if (me == null)
			{
				me = new RegisterBrarolinScr();
				return me;
			}
			return me;
		}

		/// <summary>
		/// Applies the rectangle saved by SetSize. Show calls SetSize just before this, so the
		/// screen fills the canvas.
		/// </summary>
		public void InitPosition()
		{
			w = sizeW;
			h = sizeH;
			x = posX;
			y = posY;
		}

		/// <summary>
		/// Shows a message on the screen. Clearing the validation flags lets Paint pick
		/// messeageShow, and calling base.Show instead of Show keeps the typed text and the scroll
		/// position.
		/// </summary>
		public void ShowMesseage(string message)
		{
			isShowMesseageSV = true;
			isErrorUserName = false;
			isErrorPass = false;
			isInCorrectPass = false;
			messeageShow = message;
			base.Show();
		}

		public void SetSize(int x, int y, int w, int h)
		{
			posX = x;
			posY = y;
			sizeW = w;
			sizeH = h;
			cmtoY = 0f;
			cmY = 0f;
			// For example, h = 600 gives a limit of 100, and h = 720 gives 0.
			cmYLim = ((700 - h <= 0) ? 0 : (700 - h));
		}

		public override void Show()
		{
			isShowMesseageSV = false;
			isErrorUserName = false;
			isErrorPass = false;
			isInCorrectPass = false;
			SetSize(0, 0, CanvasBraroLin.w, CanvasBraroLin.h);
			// InitTF must come after InitPosition, because it places the fields from the final x,
			// y and w.
			InitPosition();
			InitTF();
			base.Show();
		}

		/// <summary>
		/// Replaces all the fields with new ones, so any typed text is lost. The three visible
		/// fields are stacked 80 px apart below the logo: with y = 0 and hlogo = 200 they sit at
		/// 300, 380 and 460.
		/// </summary>
		private void InitTF()
		{
			isShowMesseageSV = false;
			isErrorUserName = false;
			isErrorPass = false;
			isInCorrectPass = false;
			tfUser = new TField(MyLanguage.currentLang.username, me);
			tfUser.setFocus(false);
			tfUser.showSubTextField = true;
			tfUser.autoScaleScreen = true;
			tfUser.setIputType(ipKeyboard.TEXT);
			tfUser.setMaxTextLenght(50);
			tfUser.x = x + 60;
			tfUser.width = w - 200;
			tfUser.y = y + 100 + hlogo;
			tfUser.height = 60;
			tfPass = new TField(MyLanguage.currentLang.password, me);
			tfPass.setFocus(false);
			tfPass.showSubTextField = true;
			tfPass.autoScaleScreen = true;
			tfPass.setIputType(ipKeyboard.PASS);
			tfPass.setMaxTextLenght(50);
			tfPass.x = x + 60;
			tfPass.width = w - 200;
			tfPass.y = y + 180 + hlogo;
			tfPass.height = 60;
			tfConfirmPass = new TField(MyLanguage.currentLang.confirm, me);
			tfConfirmPass.setFocus(false);
			tfConfirmPass.showSubTextField = true;
			tfConfirmPass.autoScaleScreen = true;
			tfConfirmPass.setIputType(ipKeyboard.PASS);
			tfConfirmPass.setMaxTextLenght(50);
			tfConfirmPass.x = x + 60;
			tfConfirmPass.width = w - 200;
			tfConfirmPass.y = y + 260 + hlogo;
			tfConfirmPass.height = 60;
			tfEmail = new TField(string.Empty, me);
			tfEmail.setFocus(false);
			tfEmail.showSubTextField = true;
			tfEmail.autoScaleScreen = true;
			tfEmail.setIputType(ipKeyboard.TEXT);
			tfEmail.setMaxTextLenght(50);
		}

		public override void Update()
		{
			moveCamera();
			// The fields take an integer scroll value, so any fractional part of cmY is dropped.
			tfUser.cmY = (int)cmY;
			tfPass.cmY = (int)cmY;
			tfConfirmPass.cmY = (int)cmY;
			tfUser.Update();
			tfPass.Update();
			tfConfirmPass.Update();
		}

		public override void UpdateKey()
		{
			if (CanvasBraroLin.isPointerClick)
			{
				// The close button is tested without cmY because Paint draws it before the scroll
				// translate. The language box and the sign-up button are tested in scrolled
				// coordinates. These tests run in order, so a click inside the screen that misses
				// every control starts a drag.
				if (CanvasBraroLin.IsPoint(x + 10, y + 10, 60f, 60f))
				{
					CanvasBraroLin.isPointerClick = false;
					LoginBrarolinScr.gI().Show();
				}
				else if (CanvasBraroLin.IsPoint(x + w - 34 - 120, y + 10 - cmY, 120f, 40f))
				{
					CanvasBraroLin.isPointerClick = false;
					isLanguages = true;
					indexLang = 1;
				}
				else if (CanvasBraroLin.IsPoint(x + w / 2 - ResGame.imgButton.w / 2, y + 390 + 65 + hlogo - ResGame.imgButton.h / 2 - cmY, ResGame.imgButton.w, ResGame.imgButton.h))
				{
					CanvasBraroLin.isPointerClick = false;
					isRegister = true;
					indexSignUp = 1;
				}
				else if (CanvasBraroLin.IsPoint(x, y, w, h))
				{
					isTrans = true;
					CanvasBraroLin.isPointerClick = false;
					CanvasBraroLin.pxL = CanvasBraroLin.px;
					CanvasBraroLin.pyL = CanvasBraroLin.py;
				}
			}
			if (isLanguages)
			{
				if (CanvasBraroLin.isPointerDown && !CanvasBraroLin.IsPoint(x + w - 34 - 120, y + 10 - cmY, 120f, 40f))
				{
					indexLang = 0;
				}
				if (CanvasBraroLin.isPointerRelease)
				{
					isLanguages = false;
					CanvasBraroLin.isPointerRelease = false;
					if (indexLang == 1)
					{
						indexLang = 0;
						Out.Log("show select languages");
						if (MyLanguage.sLang != null)
						{
							SelectLanguagesPopup.StartSelect(new ActionLang());
							isPaintLang = false;
						}
					}
				}
			}
			if (isRegister)
			{
				// Dragging off the button disarms it, so a later release does nothing.
				if (CanvasBraroLin.isPointerDown && !CanvasBraroLin.IsPoint(x + w / 2 - ResGame.imgButton.w / 2, y + 390 + 65 + hlogo - ResGame.imgButton.h / 2 - cmY, ResGame.imgButton.w, ResGame.imgButton.h))
				{
					indexSignUp = 0;
				}
				if (CanvasBraroLin.isPointerRelease)
				{
					CanvasBraroLin.isPointerRelease = false;
					isRegister = false;
					if (indexSignUp == 1)
					{
						indexSignUp = 0;
						isShowMesseageSV = false;
						isInCorrectPass = false;
						isErrorUserName = false;
						isErrorPass = false;
						// Both username and password must have a trimmed length of 3 to 20. The
						// username must also pass CheckNameUser, and the confirmation must match
						// the untrimmed password exactly. For example, "ab" as the username fails
						// with the username message.
						if (tfUser.getText().Trim().Length < 3 || tfUser.getText().Trim().Length > 20 || !ResGame.CheckNameUser(tfUser.getText()))
						{
							isErrorUserName = true;
							return;
						}
						if (tfPass.getText().Trim().Length < 3 || tfPass.getText().Trim().Length > 20)
						{
							isErrorPass = true;
							return;
						}
						if (tfPass.getText() != tfConfirmPass.getText())
						{
							isInCorrectPass = true;
							return;
						}
						// Only the username and password are sent; the other values are empty
						// strings and the gender is Other.
						MelveLor.Instance.Register(tfUser.getText(), tfPass.getText(), string.Empty, string.Empty, string.Empty, string.Empty, Gender.Other, string.Empty);
						LoadingScr.gI().Show();
					}
				}
			}
			if (isTrans)
			{
				// The delta is positive when the pointer moves up, which raises cmtoY and scrolls
				// the content up.
				int dragDelta = CanvasBraroLin.pyL - CanvasBraroLin.py;
				CanvasBraroLin.pyL = CanvasBraroLin.py;
				vY += dragDelta;
				vY -= vY / 6f;
				if (CanvasBraroLin.isPointerDown)
				{
					cmtoY += dragDelta;
					// While the pointer is down, the target may overscroll by a quarter of the
					// screen height. With h = 720 and cmYLim = 0 the range is -180 to 180, and the
					// release snaps it back.
					if (cmtoY < -h / 4)
					{
						cmtoY = -h / 4;
					}
					if (cmtoY > cmYLim + h / 4)
					{
						cmtoY = cmYLim + h / 4;
					}
				}
				if (CanvasBraroLin.isPointerRelease)
				{
					CanvasBraroLin.isPointerRelease = false;
					isTrans = false;
					onOffScroll = true;
				}
			}
		}

		private void paintTf(MyGraphics g, TField tf)
		{
			CanvasBraroLin.ResetTrans(g);
			// The clip keeps the field's text within its own width and within the screen height,
			// and the translate matches the scroll used in Paint.
			g.setClip(tf.x, y, tf.width, h);
			g.translate(0f, 0f - cmY);
			if (tf.paintedText.Trim().Length == 0)
			{
				// The placeholder is drawn only when the text is blank, and at the same spot where
				// the text is drawn.
				CanvasBraroLin.fontBook17.DrawString(g, tf.sDefaust, TField.TEXT_GAP_X + tf.offsetX + tf.x, tf.y + tf.height / 2 - 13, 0, ResGame.LineColorGT, ResGame.LineColorGT);
			}
			CanvasBraroLin.fontBook17.DrawString(g, tf.paintedText, TField.TEXT_GAP_X + tf.offsetX + tf.x, tf.y + tf.height / 2 - 13, 0, ResGame.LineColorGT, ResGame.LineColorGT);
			if (tf.isFocused() && !ipKeyboard.isOpen())
			{
				time_Show -= Time.deltaTime;
				if (time_Show >= 0.5f)
				{
					g.setColor(33768);
					// The caret x is the width of the text up to caretPos plus "a", minus the
					// width of "a", measured from the text start.
					g.fillRect(TField.TEXT_GAP_X + tf.offsetX + tf.x + CanvasBraroLin.fontBook17.getWidth(tf.paintedText.Substring(0, tf.caretPos) + "a") - CanvasBraroLin.fontBook17.getWidth("a") - 1 + 1, tf.y + 14 + 2, 3f, tf.height - 28);
				}
				else if (time_Show <= 0f)
				{
					time_Show = 1f;
				}
			}
		}

		public override void Paint(MyGraphics g)
		{
			base.Paint(g);
			CanvasBraroLin.ResetTrans(g);
			g.setColor(ResGame.Black);
			ResGame.paintBackGroundRoom(g, x, y, w, h);
			// The close button is drawn before the clip and translate, so it stays fixed while the
			// content scrolls.
			g.drawScaleHigherImg(ResGame.closeButton, x + 10, y + 10, 60f, 60f, 0);
			g.setClip(x, y, w, h);
			g.translate(0f, 0f - cmY);
			g.drawScaleHigherImg(ResGame.logo, x + w / 2 - 80, y + 50 + 40, 160f, 160f, 0);
			if (isPaintLang)
			{
				g.setColor(ResGame.LineColorGT);
				g.drawRect(x + w - 34 - 120, y + 10, 120f, 40f);
				g.drawImage(ResGame.imgButtonArrow, x + w - ResGame.imgButtonArrow.w - 44, y + 26);
				CanvasBraroLin.fontBook16.DrawString(g, MyLanguage.currentLang.code.ToUpper(), x + w - 34 - 75, y + 20, 2, ResGame.LineColorGT, ResGame.LineColorGT);
			}
			g.setColor(ResGame.LineColorGT);
			g.fillRect(x + 65, tfUser.y + tfUser.height - 5, w - 130, 2f);
			g.fillRect(x + 65, tfPass.y + tfPass.height - 5, w - 130, 2f);
			g.fillRect(x + 65, tfConfirmPass.y + tfConfirmPass.height - 5, w - 130, 2f);
			// The message checks run in order and each later one overrides the earlier ones. A
			// server message therefore wins over the confirm, password and username messages.
			string text = string.Empty;
			if (isErrorUserName)
			{
				text = MyLanguage.currentLang.msg_username;
			}
			if (isErrorPass)
			{
				text = MyLanguage.currentLang.msg_password;
			}
			if (isInCorrectPass)
			{
				text = MyLanguage.currentLang.msg_confirm;
			}
			if (isShowMesseageSV)
			{
				text = messeageShow;
			}
			// The message is wrapped to w - 120, and its lines are drawn 30 px apart.
			string[] lines = CanvasBraroLin.fontBold17.splitFontBStrInLine(text, w - 120);
			for (int i = 0; i < lines.Length; i++)
			{
				CanvasBraroLin.fontBold17.DrawString(g, lines[i], x + 60 + 10, y + 390 + 10 - 75 + hlogo + i * 30, 0, ResGame.Brarolin, ResGame.Brarolin);
			}
			// The sign-up hit rectangle in UpdateKey is centered on this same point.
			g.drawImage(ResGame.imgButton, x + w / 2, y + 390 + 65 + hlogo, 3);
			if (indexSignUp == 0)
			{
				CanvasBraroLin.fontBook17.DrawString(g, MyLanguage.currentLang.signup, x + w / 2, y + 390 + 65 + hlogo - 15, 2, ResGame.Black, ResGame.Black, 1);
			}
			else if (indexSignUp == 1)
			{
				CanvasBraroLin.fontBook17.DrawString(g, MyLanguage.currentLang.signup, x + w / 2, y + 390 + 65 + hlogo - 15, 2, ResGame.YellowFocus, ResGame.YellowFocus, 1);
			}
			paintTf(g, tfUser);
			paintTf(g, tfPass);
			paintTf(g, tfConfirmPass);
		}

		public void moveCamera()
		{
			if (onOffScroll)
			{
				onOffScroll = false;
				if (cmtoY > cmYLim)
				{
					cmtoY = (int)cmYLim;
				}
				if (cmtoY < 0f)
				{
					cmtoY = 0f;
				}
			}
			if (cmY != cmtoY)
			{
				// Each frame moves cmY by (target - current) * 4 / 16, about a quarter of the
				// distance, and keeps the low four bits in cmdY. For example, going from 0 to 100
				// gives steps of 25, then 18 with a remainder of 12.
				cmvY = (int)(cmtoY - cmY) << 2;
				cmdY += cmvY;
				cmY += (int)cmdY >> 4;
				cmdY = (int)cmdY & 0xF;
			}
		}

		public override void KeyPressed(int keyCode)
		{
			base.KeyPressed(keyCode);
			// Only the first focused field in the order username, password, confirm receives the
			// key.
			if (tfUser.isFocused())
			{
				tfUser.keyPressed(keyCode);
			}
			else if (tfPass.isFocused())
			{
				tfPass.keyPressed(keyCode);
			}
			else if (tfConfirmPass.isFocused())
			{
				tfConfirmPass.keyPressed(keyCode);
			}
		}

		/// <summary>
		/// Builds 17 entries, and the first one is the default country.
		/// </summary>
		private void InitCountry()
		{
			listCountry = new List<CountryBraroLin>();
			CountryBraroLin countryBraroLin = new CountryBraroLin("SG", "Singapore");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("MY", "Malaysia");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("BN", "Brunei");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("PH", "Philippines");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("TH", "Thailand");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("VN", "Vietnam");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("ID", "Indonesia");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("KH", "Cambodia");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("KR", "한국 (Korea)");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("JP", "日本 (Japan)");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("CN", "中国 (China)");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("HK", "香港 (Hong Kong)");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("MO", "澳門 (Macau)");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("TW", "台灣 (Taiwan)");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("AU", "Australia");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("NZ", "New Zealand");
			listCountry.Add(countryBraroLin);
			countryBraroLin = new CountryBraroLin("IN", "India");
			listCountry.Add(countryBraroLin);
		}
	}
}
