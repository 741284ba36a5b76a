/*
 * Stores the app's settings in IsolatedStorageSettings.ApplicationSettings, one key per property.
 * Apart from AppName, each getter returns the stored value cast to the property type, or a default
 * when the key is absent. Each setter adds or replaces the key and calls Save right away, so every
 * assignment is written to storage. AppName is read-only and stores the executing assembly's name
 * the first time it is read.
 */
using System;
using System.IO.IsolatedStorage;
using System.Reflection;

namespace PhoneApp1
{
    public static partial class SettingsWrapper
    {
        /// <summary>
        /// The shared application settings dictionary that every property reads and writes.
        /// </summary>
        static IsolatedStorageSettings isoSettings = IsolatedStorageSettings.ApplicationSettings;
        public static int FallAsleepDuration
        {
            get
            {
                // Defaults to 15 until a value is first set.
                if (isoSettings.Contains("fallAsleepDuration"))
                    return (int)isoSettings["fallAsleepDuration"];
                else return 15;
            }
            set
            {
                // The indexer replaces an existing entry, and Add is used only when the key is
                // absent, because Add on an existing key throws.
                if (isoSettings.Contains("fallAsleepDuration"))
                    isoSettings["fallAsleepDuration"] = value;
                else isoSettings.Add("fallAsleepDuration", value);
                // Save writes the whole settings dictionary to storage on every assignment.
                isoSettings.Save();
            }
        }
        static int fallAsleepDuration;

        public static string SongPath
        {
            get
            {
                // Defaults to "beep3.wav", which Settings opens from the app package with
                // TitleContainer.
                if (isoSettings.Contains("songPath"))
                    return (string)isoSettings["songPath"];
                else return "beep3.wav";
            }
            set
            {
                    if (isoSettings.Contains("songPath"))
                        isoSettings["songPath"] = value;
                    else isoSettings.Add("songPath", value);
                    isoSettings.Save();
            }
        }
        static string songPath;



        /// <summary>
        /// Stores an EncapsSong rather than an XNA Song; null until a song has been chosen.
        /// </summary>
        public static EncapsSong SongChosen
        {
            get
            {
                if (isoSettings.Contains("songChosen"))
                    return (EncapsSong)isoSettings["songChosen"];
                else return null;
            }
            set
            {
                if (isoSettings.Contains("songChosen"))
                    isoSettings["songChosen"] = value;
                else isoSettings.Add("songChosen", value);
                isoSettings.Save();
            }
        }
        static EncapsSong songChosen;

        public static RunningType RunType
        {
            get
            {
                // Defaults to Offline, so before a value is set the file path in SongPath is used.
                if (isoSettings.Contains("runType"))
                    return (RunningType)isoSettings["runType"];
                else return RunningType.Offline;
            }
            set
            {
                if (isoSettings.Contains("runType"))
                    isoSettings["runType"] = value;
                else isoSettings.Add("runType", value);
                isoSettings.Save();
            }
        }
        static RunningType runType;

        public static int SleepPhasesCount
        {
            get
            {
                // The key is "sleepPhaseCount", and the value defaults to 7.
                if (isoSettings.Contains("sleepPhaseCount"))
                    return (int)isoSettings["sleepPhaseCount"];
                else return 7;
            }
            set
            {
                if (isoSettings.Contains("sleepPhaseCount"))
                    isoSettings["sleepPhaseCount"] = value;
                else isoSettings.Add("sleepPhaseCount", value);
                isoSettings.Save();
            }
        }
        static int sleepPhaseCount;

        public static SetAlarmType AlarmType
        {
            get
            {
                // Null until an alarm type has been stored.
                if (isoSettings.Contains("alarmType"))
                    return (SetAlarmType)isoSettings["alarmType"];
                else return null;
            }
            set
            {
                if (isoSettings.Contains("alarmType"))
                    isoSettings["alarmType"] = value;
                else isoSettings.Add("alarmType", value);
                isoSettings.Save();
            }
        }
        static SetAlarmType alarmType;

        public static bool NotFirstRun
        {
            get
            {
                // False when the key is absent, so on first launch it reads false until it is set
                // to true.
                return (isoSettings.Contains("notFirstRun")) && (bool)isoSettings["notFirstRun"];
            }
            set
            {
                if (isoSettings.Contains("notFirstRun"))
                    isoSettings["notFirstRun"] = value;
                else isoSettings.Add("notFirstRun", value);
                isoSettings.Save();
            }
        }
        static bool notFirstRun;

        public static string AppName
        {
            get
            {
                if (isoSettings.Contains("appName"))
                    return (string)isoSettings["appName"];
                // On the first read, takes the simple name from the assembly's full name, then
                // stores and saves it so later reads come from settings.
                AssemblyName myAssemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
                appName = myAssemblyName.Name;
                isoSettings.Add("appName", appName);
                isoSettings.Save();
                return appName;
            }
        }
        static string appName;

        public static NotifyVisible NotifyVis
        {
            get
            {
                // Defaults to Ask, which Settings shows as picker index 2.
                if (isoSettings.Contains("notifyVis"))
                    return (NotifyVisible)isoSettings["notifyVis"];
                else return NotifyVisible.Ask;
            }
            set
            {
                if (isoSettings.Contains("notifyVis"))
                    isoSettings["notifyVis"] = value;
                else isoSettings.Add("notifyVis", value);
                isoSettings.Save();
            }
        }
        static NotifyVisible notifyVis;
    }

    /// <summary>
    /// Value stored under the alarmType key: a GenType, a time, and an optional FallAsleepTime that
    /// may be null.
    /// </summary>
    public class SetAlarmType
    {
        public GenType Type { get; set; }
        public DateTime Time { get; set; }
        public DateTime? FallAsleepTime { get; set; }
    }

}
