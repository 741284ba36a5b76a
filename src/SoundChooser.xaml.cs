/*
 * Page for picking a sound from either a fixed list of packaged .wav files or the phone's music
 * library, with preview playback and sorting. The songDisp flag records which list sounds shows:
 * the built-in list uses the pierwszy template over FullNames, and the library list uses songLib
 * over Songs, which a background worker fills from MediaLibrary. Packaged previews play through an
 * XNA SoundEffect and songs through MediaPlayer. StopSound silences both when the list changes or
 * the page is left. Picking an item writes it into SettingsWrapper, with RunType Offline for a
 * packaged file or Online for a library song.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using System.IO;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using System.ComponentModel;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace PhoneApp1
{
    /// <summary>
    /// selSort starts as Song, the enum's zero value, so tapping the song header first does
    /// nothing.
    /// </summary>
    public enum SelectedSort
    {
        Song,
        Artist,
        Album
    }

    public partial class SoundChooser : PhoneApplicationPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Packaged sound files shown in the built-in list; each name is opened with
        /// TitleContainer.OpenStream as a path inside the app package.
        /// </summary>
        List<String> fullNames = new List<string> { "beep.wav", "beep1.wav", "beep2.wav", "beep3.wav" };
        public List<string> FullNames
        {
            get
            {
                return fullNames;
            }
            set
            {
                fullNames = value;
                OnPropertyChanged("FullNames");
            }
        }
        /// <summary>
        /// Name of the packaged file last loaded into sEffect; comparing it with the selection
        /// decides between toggling and switching.
        /// </summary>
        string selected;
        /// <summary>
        /// Song last handled by playButtonCustom_Tap, used the same way for MediaPlayer.
        /// </summary>
        Song selectedSong;
        /// <summary>
        /// True while sounds shows the library songs, false while it shows FullNames.
        /// </summary>
        Boolean songDisp;
        SoundEffect sEffect;
        SoundEffectInstance sEffectInstance;
        /// <summary>
        /// bcgw loads the library and sortBcgw reorders it; their IsBusy checks keep a second load
        /// or sort from starting while one runs.
        /// </summary>
        BackgroundWorker bcgw, sortBcgw;
        SelectedSort selSort;

        public List<Song> Songs
        {
            get { return songs; }
            set
            {
                songs = value;
            OnPropertyChanged("Songs");

            }
        }

        private List<Song> songs;

        public SoundChooser()
        {
            InitializeComponent();

            
        }

        private void playButton_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            Grid gr = (Grid)sender;
            // Each preview button keeps its own press storyboard under the key c1 in its
            // resources.
            Storyboard sb = gr.Resources["c1"] as Storyboard;
            sb.Begin();
        }

        private void playButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

            // A tap on the loaded sound while it plays stops it, and a tap while it is stopped
            // reloads and replays it. A different sound stops the old instance and loads the new
            // file. A paused instance matches none of the branches, so nothing happens.
            string soundName = (string)sounds.SelectedItem;
            if (soundName == selected && sEffectInstance.State == SoundState.Playing) // zatrzymanie 
            {
                sEffectInstance.Stop();
            }
            else if (soundName == selected && sEffectInstance.State == SoundState.Stopped) // wznowienie odtwarzania
            {
                // The effect is built anew from the packaged file, and the previous SoundEffect is
                // disposed first so only one is held at a time.
                using(Stream sEffectResource = TitleContainer.OpenStream(soundName))
                {
                    if (sEffect != null)
                        sEffect.Dispose();
                    sEffect = SoundEffect.FromStream(sEffectResource);
                    sEffectInstance = sEffect.CreateInstance();
                    sEffectInstance.Play();
                }
            }
            else if (soundName != selected)
            {
                if (sEffectInstance != null)
                {
                    sEffectInstance.Stop();
                }
                using (Stream sEffectResource = TitleContainer.OpenStream(soundName))
                {
                    if (sEffect != null)
                        sEffect.Dispose();
                    sEffect = SoundEffect.FromStream(sEffectResource);
                    sEffectInstance = sEffect.CreateInstance();
                    sEffectInstance.Play();
                }
                // Recorded after loading, so the next tap on the same item takes the toggle
                // branches.
                selected = soundName;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Offline means a packaged sound was the last choice, so the built-in template stays.
            // Otherwise the library is loaded and shown at once.
            if (SettingsWrapper.RunType == RunningType.Offline)
            {
                sounds.ItemTemplate = (DataTemplate)pierwszy;
            }
            else
            {
                pBar.Visibility = Visibility.Visible;
                tBlock.Text = AppResources.ustawieniaDomyślne;
                // Clearing ItemsSource empties the list while the worker runs;
                // bcgw_RunWorkerCompleted fills it again.
                sounds.ItemsSource = null;
                bcgw = new BackgroundWorker();
                bcgw.DoWork += new DoWorkEventHandler(bcgw_DoWork);
                bcgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bcgw_RunWorkerCompleted);
                bcgw.RunWorkerAsync();
            }
        }

        private void StopSound()
        {
            if (sEffectInstance != null) { sEffectInstance.Stop(); }
            if (MediaPlayer.State == MediaState.Playing || MediaPlayer.State == MediaState.Paused)
            {
                MediaPlayer.Stop();
            }
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stops both kinds of preview so they don't keep sounding after the page is left.
            StopSound();
            base.OnNavigatedFrom(e);
        }

        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string soundName = (string)sounds.SelectedItem;

            // The file name is saved before the branch, so both paths keep it.
            SettingsWrapper.SongPath = soundName;
            // When the previous choice was a library song and ApplicationIdleDetectionMode is
            // Disabled, a popup is shown instead of going back, and yes_Tap later closes it and
            // navigates. RunType becomes Offline in both branches.
            if (SettingsWrapper.RunType == RunningType.Online && (PhoneApplicationService.Current.ApplicationIdleDetectionMode == IdleDetectionMode.Disabled))
            {
                popUp.Visibility = Visibility.Visible;
                SettingsWrapper.RunType = RunningType.Offline;
            }
            else
            {
                SettingsWrapper.RunType = RunningType.Offline;
                NavigationService.GoBack();
            }
        }

        private void TextBlock_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            Storyboard sb = tb.Resources["c2"] as Storyboard;
            sb.Begin();
        }

        private void TextBlock_ManipulationStarted_1(object sender, ManipulationStartedEventArgs e)
        {
            t1.Begin();
        }


        private void TextBlock_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Ignored while a library load is still running. From the built-in list the header
            // starts a library load; from the library list it switches back to FullNames.
            if (bcgw == null || !bcgw.IsBusy)
            {
                pBar.Visibility = Visibility.Visible;
                if (!songDisp)
                {
                    sounds.ItemsSource = null;
                    tBlock.Text = AppResources.ustawieniaDomyślne;
                    bcgw = new BackgroundWorker();
                    bcgw.DoWork += new DoWorkEventHandler(bcgw_DoWork);
                    bcgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bcgw_RunWorkerCompleted);
                    bcgw.RunWorkerAsync();
                }
                else
                {
                    tBlock.Text = AppResources.ustawieniaWlasne;
                    sounds.ItemsSource = FullNames;
                    sounds.ItemTemplate = (DataTemplate)pierwszy;
                    sortPanel.Visibility = Visibility.Collapsed;
                    songDisp = false;
                    // Stops any song preview so it doesn't go on playing behind the built-in list.
                    StopSound();
                    pBar.Visibility = Visibility.Collapsed;
                    sounds.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the page's thread after bcgw_DoWork, so it can swap the
        /// template and source. Setting songDisp here is what lets TextBlock_Tap_1 switch back
        /// later.
        /// </summary>
        void bcgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
             StopSound();
            sounds.ItemTemplate = (DataTemplate)songLib;
            sortPanel.Visibility = Visibility.Visible;
 
            sounds.ItemsSource = Songs;
            songDisp = true;
            pBar.Visibility = Visibility.Collapsed;
            
        }

        void bcgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // After the first library read, later loads keep the same Songs list together with its
            // current sort order.
            if (Songs == null)
            {
                MediaLibrary ml = new MediaLibrary();
                // Copying into a List lets the sort handlers replace Songs with reordered lists.
                Songs = new List<Song>(ml.Songs);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Notifies bindings when FullNames or Songs is replaced.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;



        

        private void album_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tapping the current sort key, or tapping during a sort, does nothing. Otherwise the
            // accent storyboard for the new key runs, and its Completed handler starts the actual
            // sort.
            if (selSort != SelectedSort.Album)
            {
                if (sortBcgw == null || !sortBcgw.IsBusy)
                {
                    albumToAccent.Begin();
                    songToDisabled.Begin();
                    artistToDisabled.Begin();
                }
            }
        }

        private void artist_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (selSort != SelectedSort.Artist)
            {
                if (sortBcgw == null || !sortBcgw.IsBusy)
                {
                    artistToAccent.Begin();
                    songToDisabled.Begin();
                    albumToDisabled.Begin();
                }
            }
        }

        private void song_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (selSort != SelectedSort.Song)
            {
                if (sortBcgw == null || !sortBcgw.IsBusy)
                {
                    albumToDisabled.Begin();
                    songToAccent.Begin();
                    artistToDisabled.Begin();
                }
            }
        }

        private void songToAccent_Completed(object sender, EventArgs e)
        {
            pBar.Visibility = Visibility.Visible;
            sortBcgw = new BackgroundWorker();

            // LINQ's OrderBy is stable, so songs with equal names keep the relative order left by
            // the previous sort.
            sortBcgw.DoWork += (s, args) =>
            {
                Songs = Songs.OrderBy(c => c.Name).ToList<Song>();
            };

            sortBcgw.RunWorkerCompleted += (s, args) =>
            {
                // The header may have switched to the built-in sounds while sorting.
                if (songDisp)
                    sounds.ItemsSource = Songs;
                pBar.Visibility = Visibility.Collapsed;
            };

            sortBcgw.RunWorkerAsync();

            // selSort changes as soon as the worker starts, so a later tap on the same header is
            // ignored even before the sort ends.
            selSort = SelectedSort.Song;
        }

        private void albumToAccent_Completed(object sender, EventArgs e)
        {
            pBar.Visibility = Visibility.Visible;
            sortBcgw = new BackgroundWorker();

            sortBcgw.DoWork += (s, args) =>
            {
                // Songs from one album keep the order the previous sort left them in.
                Songs = Songs.OrderBy(c => c.Album.Name).ToList<Song>();
            };

            sortBcgw.RunWorkerCompleted += (s, args) =>
            {
                // The header may have switched to the built-in sounds while sorting.
                if (songDisp)
                    sounds.ItemsSource = Songs;
                pBar.Visibility = Visibility.Collapsed;
            };

            sortBcgw.RunWorkerAsync();

            selSort = SelectedSort.Album;
        }

        private void artistToAccent_Completed(object sender, EventArgs e)
        {
            pBar.Visibility = Visibility.Visible;
            sortBcgw = new BackgroundWorker();

            sortBcgw.DoWork += (s, args) =>
            {
                Songs = Songs.OrderBy(c => c.Artist.Name).ToList<Song>();
            };

            sortBcgw.RunWorkerCompleted += (s, args) =>
            {
                // The header may have switched to the built-in sounds while sorting.
                if (songDisp)
                    sounds.ItemsSource = Songs;
                pBar.Visibility = Visibility.Collapsed;
            };

            sortBcgw.RunWorkerAsync();

            selSort = SelectedSort.Artist;
        }

        private void StackPanel_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            StackPanel sp = (StackPanel)sender;
            Storyboard sb = sp.Resources["c5"] as Storyboard;
            sb.Begin();
        }

        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Only the album, artist and song names are copied into EncapsSong, not the Song
            // object itself.
            Song selected = (Song)sounds.SelectedItem;
            EncapsSong eSong = new EncapsSong()
            {
                Album = selected.Album.Name,
                Artist = selected.Artist.Name,
                Name = selected.Name
            };
            SettingsWrapper.SongChosen = eSong;
            // Online marks a library song as the chosen sound; TextBlock_Tap sets Offline for
            // packaged files.
            SettingsWrapper.RunType = RunningType.Online;
            NavigationService.GoBack();
        }

        private void wyjazd_Completed(object sender, EventArgs e)
        {
            popUp.Visibility = Visibility.Collapsed;
        }

        private void yes_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // When wyjazd finishes, wyjazd_Completed collapses the popup; the navigation back is
            // requested right away.
            wyjazd.Begin();
            NavigationService.GoBack();

              
        }

        private void playButtonCustom_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Song selected = (Song)sounds.SelectedItem;
            // Same toggle scheme as playButton_Tap but through MediaPlayer: stop the playing song,
            // replay a stopped one, or stop and switch to a different one. A paused same song is
            // left as it is.
            if (selected == selectedSong && MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
            }
            else if (selected == selectedSong && MediaPlayer.State == MediaState.Stopped)
            {
                MediaPlayer.Play(selected);
            }
            else if (selected != selectedSong)
            {
                if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.Stop();
                }
                    MediaPlayer.Play(selected);
            }
            // Updated on every tap, including taps that change nothing.
            selectedSong = selected;
        }

        private void playButtonCustom_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            Grid gr = (Grid)sender;
            Storyboard sb = gr.Resources["c4"] as Storyboard;
            sb.Begin();
        }

        private void yes_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            c11.Begin();
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Gesture taps reuse yes_Tap; it never reads its arguments, so passing nulls has no
            // effect.
            yes_Tap(null, null);
        }
        
        #endregion
    }
}
