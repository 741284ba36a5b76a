using System;
using System.IO;
using System.Threading;
using PhoneStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhoneApp1.Tests
{
    /// <summary>Starts the app on the phone stand-in with its own storage and music folders.</summary>
    static class Start
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "phoneapp1-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A phone whose settings and music library are fresh folders (songs named by <paramref name="songs"/>).</summary>
        public static Phone NewPhone(params string[] songs)
        {
            Environment.SetEnvironmentVariable("PHONEAPP1_ISOLATED_STORAGE", NewFolder());
            string music = NewFolder();
            foreach (var song in songs)
                File.WriteAllText(Path.Combine(music, song), "");
            Environment.SetEnvironmentVariable("PHONEAPP1_MUSIC", music);
            // The app's workers sleep on pool threads, some past their test's end: enough threads
            // that a new worker starts at once.
            ThreadPool.SetMinThreads(32, 32);
            return new Phone(typeof(App).Assembly);
        }

        /// <summary>Launches the app on <paramref name="phone"/> and waits past the splash screen.</summary>
        public static Phone MainPage(Phone phone)
        {
            phone.Launch();
            Until(phone, () => phone.Page is MainPage, 6);
            return phone;
        }

        public static Phone MainPage(params string[] songs)
        {
            return MainPage(NewPhone(songs));
        }

        /// <summary>Runs the phone until <paramref name="done"/> holds, failing after <paramref name="seconds"/>.</summary>
        public static void Until(Phone phone, Func<bool> done, double seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "Timed out on " + phone.Screen());
                phone.Wait(0.1);
            }
        }
    }
}
