using System.IO.IsolatedStorage;

namespace PhoneApp1
{
    /// <summary>
    /// Reads and writes the app's isolated storage settings by key; every write is saved at once.
    /// </summary>
    public static class IoSHelper
    {
        public static bool SaverKeyPresent(string key)
        {
            return IsolatedStorageSettings.ApplicationSettings.Contains(key);
        }

        public static object LoaderSettings(string key)
        {
            return IsolatedStorageSettings.ApplicationSettings[key];
        }

        public static void SaverSettings(string key, object value)
        {
            IsolatedStorageSettings.ApplicationSettings[key] = value;
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
    }
}
