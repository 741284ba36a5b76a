/*
 * Shows a splash page for about three seconds, then navigates to the main page with a start=true
 * query; a background worker does the waiting so the UI thread stays free to draw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Threading;
using System.Windows.Navigation;

namespace PhoneApp1
{
    public partial class AnimatedSplashScreen : PhoneApplicationPage
    {
        BackgroundWorker bcgw;

        public AnimatedSplashScreen()
        {
            bcgw = new BackgroundWorker();
            bcgw.DoWork += new DoWorkEventHandler(bcgw_DoWork);
            bcgw.RunWorkerAsync();
            InitializeComponent();
        }

        void bcgw_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(3000); 
            // Navigation has to run on the UI thread, so the worker hands it back through the page
            // dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                NavigationService.Navigate(new Uri("/MainPage.xaml?start=true", UriKind.Relative));
            }));

        }

        private void fadeOut_Completed(object sender, EventArgs e)
        {
            Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
