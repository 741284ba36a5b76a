/*
 * Page for editing alarm settings: notification visibility, two slider values and the alarm sound.
 * On arrival it loads each value from SettingsWrapper into properties that raise PropertyChanged,
 * and each control handler writes its change straight back to SettingsWrapper. The sound depends
 * on RunType: Online uses a Song from the device media library played through MediaPlayer, and
 * Offline uses a packaged file played as a SoundEffect. Tapping the image toggles a preview, and
 * leaving the page stops it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using System.IO;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;



namespace PhoneApp1
{
    public partial class Settings : PhoneApplicationPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Hold the Offline preview; the previous SoundEffect is disposed before a new one is
        /// loaded, and the instance is checked when toggling or leaving.
        /// </summary>
        SoundEffect sEffect;
        SoundEffectInstance sEffectInstance;
        SongToTextConv songToTextConv;
        /// <summary>
        /// All songs on the device, loaded once in the constructor and searched in OnNavigatedTo.
        /// </summary>
        SongCollection songCollection;
        int selectedVis;
        /// <summary>
        /// Index for the visibility picker: 0 is Yes, 1 is No and 2 is Ask, as mapped by GetIndex
        /// and ListPicker_SelectionChanged.
        /// </summary>
        public int SelectedVis
        {
            get
            {
                return selectedVis;
            }
            set
            {
                selectedVis = value;
                OnPropertyChanged("SelectedVis");
            }
        }
        Song xnaSong;
        /// <summary>
        /// Online-mode song found in the library; null when nothing stored matched.
        /// </summary>
        public Song XnaSong
        {
            get
            {
                return xnaSong;
            }
            set
            {
                xnaSong = value;
                OnPropertyChanged("XnaSong");
            }
        }

        string song;
        public string Song
        {
            get
            {
                return song;
            }
            set
            {
                song = value;
                OnPropertyChanged("Song");
            }
        }
        int czasNaZasniecie;
        public int CzasNaZasniecie
        {
            get
            {
                return czasNaZasniecie;
            }
            set
            {
                czasNaZasniecie = value;
                OnPropertyChanged("CzasNaZasniecie");
            }
        }
        int iloscFazSnu;
        public int IloscFazSnu
        {
            get
            {
                return iloscFazSnu;
            }
            set
            {
                iloscFazSnu = value;
                OnPropertyChanged("IloscFazSnu");
            }
        }
        public Settings()
        {
            songCollection = new MediaLibrary().Songs;
            songToTextConv = new SongToTextConv();
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Values are reloaded on every navigation to the page, including returns from other
            // pages.
            SelectedVis = GetIndex(SettingsWrapper.NotifyVis);
            IloscFazSnu = SettingsWrapper.SleepPhasesCount;
            CzasNaZasniecie = SettingsWrapper.FallAsleepDuration;
            if (SettingsWrapper.RunType == RunningType.Online)
            {
                EncapsSong encaps = SettingsWrapper.SongChosen;
                // Takes the first library song whose name, album name and artist name all equal
                // the stored ones; with nothing stored or no match, XnaSong is null.
                XnaSong = encaps == null ? null : songCollection.Where(s => s.Name == encaps.Name && s.Album.Name == encaps.Album && s.Artist.Name == encaps.Artist).FirstOrDefault();
                // When no song is found, wjazd is started instead of a title being shown.
                if (XnaSong == null)
                    wjazd.Begin();
                else
                {
                    sound.DataContext = XnaSong;
                    sound.Text = XnaSong.Name;
                }
            }
            else
                {
                    Song = SettingsWrapper.SongPath;
                    sound.DataContext = Song;
                    // Shows only the file name, e.g. the default "beep3.wav" appears as "beep3";
                    // DataContext keeps the full path for playback in Image_Tap.
                    sound.Text = (string)(new FileNameConverter()).Convert(Song, typeof(string), null, CultureInfo.CurrentCulture);
                }
            
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SoundChooser.xaml", UriKind.Relative));
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stops any preview started by Image_Tap so it does not keep playing after the page is
            // left; in Online mode MediaPlayer is stopped only when playing or paused.
            if (SettingsWrapper.RunType == RunningType.Offline)
            {
                if (sEffectInstance != null)
                    sEffectInstance.Stop();
            }
            else
                if (MediaPlayer.State == MediaState.Playing || MediaPlayer.State == MediaState.Paused)
                    MediaPlayer.Stop();
            
            base.OnNavigatedFrom(e);
        }

        private void Image_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (SettingsWrapper.RunType == RunningType.Online)
            {
                // An Online tap toggles: from Stopped or Paused a preview starts, and from any
                // other state playback stops.
                if (MediaPlayer.State == MediaState.Stopped || MediaPlayer.State == MediaState.Paused)
                {
                    // With no song found in the library there is nothing to play.
                    if (XnaSong != null)
                        MediaPlayer.Play(XnaSong);
                    // XNA audio used from a Silverlight page needs FrameworkDispatcher.Update to
                    // be pumped for the change to take effect.
                    FrameworkDispatcher.Update();
                }
                else
                {
                    MediaPlayer.Stop();
                    FrameworkDispatcher.Update();
                }
            }
            else
            {
                // The full path placed in DataContext by OnNavigatedTo, not the shortened text.
                string file = (string)sound.DataContext;
                // A tap while the effect is playing only stops it; otherwise the file is loaded
                // again on each tap.
                if (sEffectInstance != null && sEffectInstance.State == SoundState.Playing)
                {
                    sEffectInstance.Stop();
                    return;
                }
                // Opens the file from the app package; the stream is closed once the effect has
                // been created from it.
                using (Stream stream = TitleContainer.OpenStream(file))
                {
                    if (sEffect != null)
                        sEffect.Dispose();
                    sEffect = SoundEffect.FromStream(stream);
                    sEffectInstance = sEffect.CreateInstance();
                    FrameworkDispatcher.Update();
                    sEffectInstance.Play();
                }
            }
        }

        /// <summary>
        /// The ManipulationStarted handlers start c2, c1 and c11 when the matching control is
        /// touched.
        /// </summary>
        private void TextBlock_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c2.Begin();
        }

        private void playButton_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c1.Begin();            
        }
        private void ListPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListPicker target = sender as ListPicker;
            // Acts only when exactly one item was added; indices outside 0 to 2 change nothing.
            if (e.AddedItems.Count == 1)
            {
                switch (target.SelectedIndex)
                {
                    case 0:
                        SettingsWrapper.NotifyVis = NotifyVisible.Yes;
                        break;
                    case 1:
                        SettingsWrapper.NotifyVis = NotifyVisible.No;
                        break;
                    case 2:
                        SettingsWrapper.NotifyVis = NotifyVisible.Ask;
                        break;
                }
            }

        }

        public int GetIndex(NotifyVisible vis)
        {
            // Inverse of the ListPicker mapping; any other value falls back to index 0, which is
            // Yes.
            switch (vis)
            {
                case NotifyVisible.Ask:
                    return 2;
                case NotifyVisible.No:
                    return 1;
                case NotifyVisible.Yes:
                    return 0;
            }
            return 0;
        }

        private void slajder_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The slider value is truncated to an int, e.g. 14.7 becomes 14, and stored as soon as
            // the drag ends.
            CzasNaZasniecie = (int)slajder.Value;
            SettingsWrapper.FallAsleepDuration = czasNaZasniecie;
        }

        private void slajder2_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Same truncating cast as slajder, stored as SleepPhasesCount.
            IloscFazSnu = (int)slajder2.Value;
            SettingsWrapper.SleepPhasesCount = iloscFazSnu;
        }

        private void yes_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            wyjazd.Begin();
        }

        private void yes_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            c11.Begin();
        }

    }
}
