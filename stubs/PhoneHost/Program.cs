// The phone stand-in's start: launches PhoneApp1 on the stand-in platform and reads one user
// command a line from standard input, printing the device's events as they happen.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Phone.Scheduler;
using PhoneStandIn;

const string usage = "commands: tap NAME [N] | hold NAME [N] | slide NAME VALUE | choose NAME N | pick HH:MM | back | wait S | screen | alarms | deactivate | activate | lock | accent RRGGBB | quit";
var phone = new Phone(typeof(PhoneApp1.App).Assembly);
phone.Reported += line => Console.WriteLine("* " + line);
phone.Launch();
Console.WriteLine("PhoneApp1 started; " + usage);
string input;
while (!phone.Closed && (input = Console.ReadLine()) != null)
{
    var words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    try
    {
        int? item = words.Length > 2 && (words[0] == "tap" || words[0] == "hold") ? int.Parse(words[2]) : null;
        switch (words[0])
        {
            case "tap": phone.Tap(words[1], item); break;
            case "hold": phone.Hold(words[1], item); break;
            case "slide": phone.Slide(words[1], double.Parse(words[2], CultureInfo.InvariantCulture)); break;
            case "choose": phone.Choose(words[1], int.Parse(words[2])); break;
            case "pick":
                var time = TimeSpan.Parse(words[1], CultureInfo.InvariantCulture);
                phone.Pick(time.Hours, time.Minutes);
                break;
            case "back": phone.Back(); break;
            case "wait": phone.Wait(double.Parse(words[1], CultureInfo.InvariantCulture)); break;
            case "screen": Console.Write(phone.Screen()); break;
            case "alarms":
                foreach (var action in phone.Alarms)
                    Console.WriteLine(action.GetType().Name + " " + action.Name + " at " + action.BeginTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)
                        + (action is Alarm alarm ? " sound " + alarm.Sound : " title " + ((Reminder)action).Title));
                Console.WriteLine(phone.Alarms.Count + " scheduled");
                break;
            case "deactivate": phone.Deactivate(); break;
            case "activate": phone.Activate(); break;
            case "lock": phone.Lock(); break;
            case "accent": phone.Accent(words[1]); break;
            case "quit": return 0;
            default: Console.WriteLine(usage); break;
        }
    }
    catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException || ex is InvalidOperationException)
    {
        Console.WriteLine("! " + ex.Message);
    }
}
return 0;
