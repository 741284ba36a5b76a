namespace PhoneApp1
{
    /// <summary>
    /// Messages the user can choose from; the first is the default of SettingsWrapper.ChosenMessage.
    /// </summary>
    public static class AppMessages
    {
        public static string[] messages = { "Time to wake up!" };
    }
}
