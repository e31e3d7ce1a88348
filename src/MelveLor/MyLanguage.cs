/*
 * Holds the texts of the SDK screens, one object per language. Init builds the table on its first
 * call, and later calls return without touching currentLang. After Init, English, the first entry,
 * is the shown language. SelectLanguagesPopup lists sLang in this order, so a row index it picks
 * is an index into this array.
 */
namespace MelveLor
{
    /// <summary>One language of the SDK screens; sLang lists them and currentLang is the one shown.</summary>
    public class MyLanguage
    {
        public static MyLanguage currentLang;

        public static MyLanguage[] sLang;

        public string code;

        public string name;

        public string username;

        public string password;

        public string confirm;

        public string login;

        public string signup;

        public string msg_donthaveaccount;

        public string msg_username;

        public string msg_password;

        public string msg_confirm;

        internal static void Init()
        {
            // Repeat calls leave the table and the chosen language unchanged.
            if (sLang != null)
            {
                return;
            }
            // The order matters, because popup row i paints sLang[i].
            sLang = new MyLanguage[]
            {
                new MyLanguage
                {
                    // The msg_ texts describe the input rules; the username one matches the
                    // characters ResGame.CheckNameUser accepts.
                    code = "en", name = "English", username = "Username", password = "Password",
                    confirm = "Confirm password", login = "Login", signup = "Sign up",
                    msg_donthaveaccount = "Don't have an account?",
                    msg_username = "Username: 3-20 letters, digits or underscores",
                    msg_password = "Password: 3-20 characters", msg_confirm = "The passwords do not match"
                },
                new MyLanguage
                {
                    code = "zh", name = "中文", username = "用户名", password = "密码",
                    confirm = "确认密码", login = "登录", signup = "注册",
                    msg_donthaveaccount = "还没有账号？",
                    msg_username = "用户名须为3-20个字母、数字或下划线",
                    msg_password = "密码须为3-20个字符", msg_confirm = "两次输入的密码不一致"
                }
            };
            // English is selected by default.
            currentLang = sLang[0];
        }
    }
}
