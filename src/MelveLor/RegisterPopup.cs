/*
 * A 440 by 580 screen centered on the canvas and reached through a lazily created singleton; its
 * Update, UpdateKey and Paint only call the base screen, and its fields are not assigned in this
 * class.
 */
namespace MelveLor
{
	public class RegisterPopup : MyScreen
	{
		private TField tfUser;
		private TField tfPass;
		private TField tfEmail;
		private TField tfNickName;
		private string sGender;
		private string referral_Code;
		private string ip_Address;
		private string country_Code;
		private string country_Name;
		public static RegisterPopup me;

		public RegisterPopup()
		{
			this.w = 440;
			this.h = 580;
			this.x = (CanvasBraroLin.w - this.w) / 2;
			this.y = (CanvasBraroLin.h - this.h) / 2;
		}

		/// <summary>
		/// Creates the instance on first use and returns the same instance after that.
		/// </summary>
		public static RegisterPopup gI()
		{
			RegisterPopup result;
			if ((result = RegisterPopup.me) == null)
			{
				result = (RegisterPopup.me = new RegisterPopup());
			}
			return result;
		}

		public override void Update()
		{
			base.Update();
		}

		public override void UpdateKey()
		{
			base.UpdateKey();
		}

		public override void Paint(MyGraphics g)
		{
			base.Paint(g);
		}
	}
}
