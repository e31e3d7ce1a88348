namespace MelveLor
{
    /// <summary>
    /// The account's profile. Plain settable members so LitJson can also build it (HTTPRegisterResponse);
    /// not [Serializable], because HTTP treats a null profile as logged out.
    /// </summary>
    public class UserProfile
    {
        public string Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string NickName { get; set; }

        public string Gender { get; set; }

        public string CountryCode { get; set; }

        public int VipStatus { get; set; }

        public double FreeBalance { get; set; }

        public double FenroRiaToken { get; set; }
    }
}
