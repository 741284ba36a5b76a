/*
 * Keeps XNA audio such as SoundEffect and MediaPlayer working in a phone page app by calling
 * FrameworkDispatcher.Update on a UI-thread timer while the service runs.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Xna.Framework;

namespace PhoneApp1
{
    public class XNAFrameworkDispatcherService : IApplicationService
    {
        private DispatcherTimer frameworkDispatcherTimer;

        public XNAFrameworkDispatcherService()
        {
            frameworkDispatcherTimer = new DispatcherTimer();
            // 333333 ticks of 100 ns is about 33.3 ms, roughly 30 updates a second.
            frameworkDispatcherTimer.Interval = TimeSpan.FromTicks(333333);
            frameworkDispatcherTimer.Tick += new EventHandler(frameworkDispatcherTimer_Tick);
            // Pumps once up front so XNA is usable before StartService starts the timer.
            FrameworkDispatcher.Update();
        }

        void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }

        #region IApplicationService Members

        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            frameworkDispatcherTimer.Start();
        }

        void IApplicationService.StopService()
        {
            frameworkDispatcherTimer.Stop();
        }

        #endregion
    }
}
