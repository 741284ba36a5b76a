using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using Xunit;

namespace PhoneApp1.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashGivesWayToMainPageAndBackClosesTheApp()
        {
            var phone = Start.NewPhone();
            phone.Launch();
            // This is checked straight after Launch, before any wait lets the phone run, so the
            // splash screen should still be showing.
            Assert.IsType<AnimatedSplashScreen>(phone.Page);
            Start.Until(phone, () => phone.Page is MainPage, 6);
            string screen = phone.Screen();
            foreach (var name in new[] { "HubTile t1", "HubTile t2", "TimePicker picker", "HubTile t3" })
                Assert.Contains(name, screen);
            Assert.Equal("#FF1BA1E2", phone.Find<HubTile>("t1").Background.ToString());

            phone.Back();
            Assert.True(phone.Closed);
            Assert.Contains("app closed", phone.Events);
        }

        [Fact]
        public void ActivationRecoloursFromTheAccent()
        {
            var phone = Start.MainPage();
            var app = (App)Application.Current;
            Assert.Equal(("1BA1E2", "126A96"), (app.FirstColor, app.SecondColor));

            phone.Accent("E51400");
            // The asserts run only after Activate, and the later cases call Activate without
            // Deactivate.
            phone.Deactivate();
            phone.Activate();
            Assert.Equal(("E51400", "990D00"), (app.FirstColor, app.SecondColor));
            Assert.Equal("#FFE51400", phone.Find<HubTile>("t3").Background.ToString());

            // A channel below 16 is padded to two digits before the lookup.
            phone.Accent("004C9A");
            phone.Activate();
            Assert.Equal(("004C9A", "003c79"), (app.FirstColor, app.SecondColor));

            // An accent without an entry keeps itself and takes the grey of 1BA1E2.
            phone.Accent("123456");
            phone.Activate();
            Assert.Equal(("123456", "999999"), (app.FirstColor, app.SecondColor));
        }

        [Fact]
        public void LockFreezesTheTiles()
        {
            var phone = Start.MainPage();
            Assert.False(phone.Find<HubTile>("t1").IsFrozen);
            phone.Lock();
            // Every tile is checked after the lock, not only t1, which was unfrozen before it.
            Assert.True(new[] { "t1", "t2", "t3" }.All(t => phone.Find<HubTile>(t).IsFrozen));
        }
    }
}
