/*
 * Holds the app's stored settings as static properties, plus the value types they use. Each getter
 * asks IoSHelper whether its key is present and, if so, loads and casts the stored object.
 * Otherwise it saves a default under the key and returns it, so the first read also creates the
 * entry. Each setter writes straight through, and every key string matches its property name. A
 * separate helper maps today's weekday onto a Monday-based index with an offset.
 */
using System;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Xml.Serialization;
using System.Windows;

namespace PhoneApp1
{
    /// <summary>
    /// Two colour strings stored together as one setting; the defaults below use #AARRGGBB hex
    /// form.
    /// </summary>
    public struct ColorPair
    {
        public string DarkColor;
        public string GreyColor;
    }

    public enum GenType
    {
        Now,
        Future
    }

    /// <summary>
    /// Three-way choice held by the NotifyVisible property, whose getter defaults to Yes.
    /// </summary>
    public enum NotifyVisible
    {
        No,
        Yes,
        Ask
    }

    /// <summary>
    /// SoundChooser sets Offline when a packaged sound is picked and Online when a media library
    /// song is picked.
    /// </summary>
    public enum RunningType
    {
        Offline,
        Online
    }

    public static partial class SettingsWrapper
    {

        public static ColorPair ForegroundColor
        {
            get
            {
               if(IoSHelper.SaverKeyPresent("ForegroundColor"))
               {
                   // The cast assumes the object stored under this key is a ColorPair; an object
                   // of another type there makes the unboxing cast throw.
                   return (ColorPair)IoSHelper.LoaderSettings("ForegroundColor");
               }
               else
               {
                   // The default is opaque white plus a grey at alpha 0x4C. It is saved before
                   // returning, so later reads take the stored branch.
                   ColorPair def = new ColorPair()
                   {
                       DarkColor = "#FFFFFFFF",
                       GreyColor = "#4C888888"
                   };
                   IoSHelper.SaverSettings("ForegroundColor", def);
                   return def;
               }
            }

            set
            {
                IoSHelper.SaverSettings("ForegroundColor", value);
            }
        }

        public static bool IsNotEmptyAndEvent
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("IsNotEmptyAndEvent"))
                {
                    return (bool)IoSHelper.LoaderSettings("IsNotEmptyAndEvent");
                }
                else
                {
                    // Writing the default back means the key exists from the first read on.
                    IoSHelper.SaverSettings("IsNotEmptyAndEvent", false);
                    return false;
                }
            }

            set
            {
                IoSHelper.SaverSettings("IsNotEmptyAndEvent", value);
            }
        }

        public static Uri EventImgUri
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("EventImgUri"))
                {
                    return (Uri)IoSHelper.LoaderSettings("EventImgUri");
                }
                else
                {
                    // The default points to a packaged asset; two separate Uri objects with the
                    // same relative path are built, one saved and one returned.
                    IoSHelper.SaverSettings("EventImgUri", new Uri("/Assets/Graphics/Calendar.png", UriKind.Relative));
                    return new Uri("/Assets/Graphics/Calendar.png", UriKind.Relative);
                }
            }

            set
            {
                IoSHelper.SaverSettings("EventImgUri", value);
            }
        }

        public static string EventText
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("EventText"))
                {
                    return (string)IoSHelper.LoaderSettings("EventText");
                }
                else
                {
                    IoSHelper.SaverSettings("EventText", "Charakter");
                    return "Charakter";
                }
            }

            set
            {
                IoSHelper.SaverSettings("EventText", value);
            }
        }

        public static string EventHref
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("EventHref"))
                {
                    return (string)IoSHelper.LoaderSettings("EventHref");
                }
                else
                {
                    // The default is a fixed absolute web address, saved and returned the same way
                    // as the other defaults.
                    IoSHelper.SaverSettings("EventHref", "http://www.events.example/doc/20.html");
                    return "http://www.events.example/doc/20.html";
                }
            }

            set
            {
                IoSHelper.SaverSettings("EventHref", value);
            }
        }

        public static bool IsStartPageActive
        {
            get 
            {
                if (IoSHelper.SaverKeyPresent("IsStartPageActive"))
                {
                    return (bool)IoSHelper.LoaderSettings("IsStartPageActive");
                }
                else
                {
                    IoSHelper.SaverSettings("IsStartPageActive", false);
                    return false;
                }
            }
            set
            {
                IoSHelper.SaverSettings("IsStartPageActive", value);
            }
        }

        public static NotifyVisible NotifyVisible
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("NotifyVisible"))
                {
                    return (NotifyVisible)IoSHelper.LoaderSettings("NotifyVisible");
                }
                else
                {
                    IoSHelper.SaverSettings("NotifyVisible", NotifyVisible.Yes);
                    return NotifyVisible.Yes;
                }
            }

            set
            {
                IoSHelper.SaverSettings("NotifyVisible", value);
            }
        }

        public static bool NotifyOffline
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("NotifyOffline"))
                {
                    return (bool)IoSHelper.LoaderSettings("NotifyOffline");
                }
                else
                {
                    // NotifyOffline is the only bool setting here whose default is true.
                    IoSHelper.SaverSettings("NotifyOffline", true);
                    return true;
                }
            }

            set
            {
                IoSHelper.SaverSettings("NotifyOffline", value);
            }
        }

        public static String ChosenMessage
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("ChosenMessage"))
                {
                    return (String)IoSHelper.LoaderSettings("ChosenMessage");
                }
                else
                {
                    // The default is the first entry of AppMessages.messages, read twice: once to
                    // save it and once to return it.
                    IoSHelper.SaverSettings("ChosenMessage", AppMessages.messages[0]);
                    return AppMessages.messages[0];
                }
            }

            set
            {
                IoSHelper.SaverSettings("ChosenMessage", value);
            }
        }

        public static GenType GenType
        {
            get
            {
                if (IoSHelper.SaverKeyPresent("GenType"))
                {
                    return (GenType)IoSHelper.LoaderSettings("GenType");
                }
                else
                {
                    IoSHelper.SaverSettings("GenType", GenType.Now);
                    return GenType.Now;
                }
            }

            set
            {
                IoSHelper.SaverSettings("GenType", value);
            }
        }


        /// <summary>
        /// Returns today's weekday index shifted by plus days, with Monday as 0 and Sunday as 6.
        /// </summary>
        public static int today(int plus)
        {
            DayOfWeek day = System.DateTime.Today.DayOfWeek;
            int dayOfWeek;
            switch (day)
            {
                case DayOfWeek.Monday:
                    dayOfWeek = 0;
                    break;
                case DayOfWeek.Tuesday:
                    dayOfWeek = 1;
                    break;
                case DayOfWeek.Wednesday:
                    dayOfWeek = 2;
                    break;
                case DayOfWeek.Thursday:
                    dayOfWeek = 3;
                    break;
                case DayOfWeek.Friday:
                    dayOfWeek = 4;
                    break;
                case DayOfWeek.Saturday:
                    dayOfWeek = 5;
                    break;
                case DayOfWeek.Sunday:
                    dayOfWeek = 6;
                    break;
                // Today's weekday always has one of the seven cases above, so this branch only
                // keeps dayOfWeek definitely assigned under the language's rules.
                default:
                    dayOfWeek = 0;
                    break;

            }

            // Adding 7 before the modulo wraps negative offsets. Monday with plus -1 gives (0 - 1
            // + 7) % 7 = 6, Sunday. Saturday with plus 3 gives (5 + 3 + 7) % 7 = 1, Tuesday. For
            // plus of -7 or more the result is always in 0..6.
            return (dayOfWeek + plus + 7) % 7;
        }
    }
}
