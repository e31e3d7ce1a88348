namespace MelveLor
{
    /// <summary>
    /// Input kinds of a text field and the state of the device's on-screen keyboard, which a
    /// desktop never opens.
    /// </summary>
    public static class ipKeyboard
    {
        public const int TEXT = 0;

        public const int PASS = 1;

        public static bool isOpen()
        {
            return false;
        }
    }
}
