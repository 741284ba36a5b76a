/*
 * Exposes one static AppResources instance, shared by every LocalizedStrings object, for resource
 * bindings.
 */
using System.Resources;

namespace PhoneApp1
{
    public class LocalizedStrings
    {
        private static AppResources localizedResources = new AppResources();

        public LocalizedStrings()
        {
        }

        public AppResources LocalizedResources { get { return localizedResources; } }
    }
}
