/*
 * Runs the application's main window: it shows the home page in a navigation frame, lets the user
 * drag, minimize or close the window, and plays a banner slideshow. On load, LoadBanner probes a
 * fixed series of remote JPEG addresses with UrlExists and fills Images. The DispatcherTimer built
 * in the constructor then calls PlaySlideShow on each tick, which cross-fades between two Image
 * controls using storyboards from the window resources. The static playSlideshow flag is read on
 * every tick, so it can hide the slideshow without stopping the timer.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CalroNex.Utility;

namespace CalroNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields
        public static int startCounter = 0;
        //Slideshow values
        public static DispatcherTimer timerImageChange;
        /// <summary>
        /// Read on every timer tick; when false, each tick hides the slideshow canvas instead of
        /// advancing, and the timer keeps running.
        /// </summary>
        public static bool playSlideshow = true;
        private string TransitionType;
        private static string[] ValidImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
        private static string[] TransitionEffects = { "Fade" };
        public List<ImageSource> Images = new List<ImageSource>();
        /// <summary>
        /// The two Image controls the slideshow alternates between; CurrentCtrlIndex selects the
        /// one currently in front.
        /// </summary>
        private Image[] ImageControls = null;
        private string strImagePath = "";
        /// <summary>
        /// Position in Images of the picture being shown; it is advanced before use, so the first
        /// tick shows index 1 when there are at least two images.
        /// </summary>
        private int CurrentSourceIndex = 0;
        private int CurrentCtrlIndex = 0;
        private int EffectIndex = 0;
        /// <summary>
        /// Seconds between slides; the constructor overwrites it from the IntervalTime app setting
        /// before it builds the timer.
        /// </summary>
        public static int IntervalTimer = 1; //Change interval to 1 second
       
        #endregion

        #region Contructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow" /> class.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            #region Make form moveable
            // Pressing the left mouse button on the window lets the user drag the window around.
            this.MouseLeftButtonDown += (c, e) =>
            {
                DragMove();
            };
            #endregion

            // Publishes this instance through the static App.mn field.
            App.mn = this;
            // A missing setting converts to 0, and a non-numeric one throws FormatException, which
            // stops construction.
            IntervalTimer = Convert.ToInt32(ConfigurationManager.AppSettings["IntervalTime"]);
            ImageControls = new Image[] { myImage, myImage2 };
            timerImageChange = new DispatcherTimer();
            timerImageChange.Interval = new TimeSpan(0, 0, IntervalTimer);
            // The timer is only configured here; Window_Loaded enables it after the banner images
            // are loaded.
            timerImageChange.Tick += new EventHandler(timerImageChange_Tick);            


        }



        #endregion

        #region Event Handlers

        /// <summary>
        ///  When window element fully rendered - show the home page and check for updates
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            frmNavigation.Content = App.ObjPageObjects.ObjHome;

            // Runs synchronously, so up to ten network probes finish before the timer starts, and
            // the first tick already sees the full image list.
            LoadBanner();
            timerImageChange.IsEnabled = true;
            // Starts the background update check against a fixed update manifest.
            AutoUpdaterDotNET.AutoUpdater.Start("https://updates.example/app/AutoUpdate.xml");
        }

        // When Minimize  button click - minimize the application
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.WindowState = WindowState.Minimized;
            }));
        }

        /// <summary> 
        /// When Close  button click - close the application
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            OnClosing();
        }

        /// <summary>
        /// Called when [closing].
        /// </summary>
        public void OnClosing()
        {
            // Only a Yes answer exits; No leaves the window open and running.
            if (MessageBox.Show(this, "Are you sure you want to close the application?", "GIST Data Converter", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                try
                {
                }
                finally
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                    }));
                    // Ends the whole process at once with exit code 0, without the normal window
                    // closing sequence.
                    Environment.Exit(0);
                }
            }
        }
        #endregion


        #region Methods


        /// <summary>
        /// Builds the slideshow list from remote images numbered 1 to 10, checking them in order
        /// and stopping at the first one that cannot be fetched. For example, if 1 to 4 respond and
        /// 5 fails, Images holds four entries and 6 to 10 are never checked. Each probe may wait up
        /// to five seconds.
        /// </summary>
        private void LoadBanner()
        {
            ErrorText.Visibility = Visibility.Hidden;
            var sw = Stopwatch.StartNew();
            const string Root = "http://updates.example/download/banner/index";
            const string Ext = ".jpg";
            var bannerImages = new List<BitmapImage>();
            for (int i = 1; i <= 10; i++)
            {
                string imageUrl = Root + i.ToString() + Ext;
                if (!UrlExists(imageUrl))
                    break;
                bannerImages.Add(new BitmapImage(new Uri(imageUrl)));
            }
            // Existing entries are discarded; if the very first probe fails, the list ends up
            // empty and PlaySlideShow does nothing.
            Images.Clear();
            Images.AddRange(bannerImages);
            sw.Stop();
        }
        /// <summary>
        /// Treats any exception from requesting the address as absence, including timeouts, name
        /// lookup failures and HTTP error statuses, which WebRequest reports by throwing
        /// WebException. A successful response is disposed right away, since only its arrival
        /// matters.
        /// </summary>
        bool UrlExists(string path)
        {
            bool Exists = true;
            WebRequest wr = WebRequest.Create(new Uri(path));
            wr.Timeout = 5000;

            try
            {
                using (wr.GetResponse())
                {
                }

            }
            catch (Exception)
            {
                Exists = false;
            }
            return Exists;

        }

        private void timerImageChange_Tick(object sender, EventArgs e)
        {
            PlaySlideShow();
        }
        /// <summary>
        /// Shows the next image by swapping the roles of the two Image controls: the front one
        /// fades out while the other, loaded with the next source, fades in.
        /// </summary>
        public void PlaySlideShow()
        {
            try
            {
                #region Checking for Play Slideshow flag
                if (!playSlideshow)
                {
                    DisableSlideshow();
                    return;

                }
                #endregion

                // With no images nothing changes, not even the canvas visibility.
                if (Images.Count == 0)
                {
                    return;
                }
                canvas.Visibility = Visibility.Visible;


                int frontCtrlIndex = CurrentCtrlIndex;
                // Flips between 0 and 1, so the former back control becomes the new front.
                CurrentCtrlIndex = (CurrentCtrlIndex + 1) % 2;
                // Wraps around the list: with three images the index goes 1, 2, 0, 1 and so on;
                // with one image it stays 0.
                CurrentSourceIndex = (CurrentSourceIndex + 1) % Images.Count;

                Image frontImg = ImageControls[frontCtrlIndex];
                Image backImg = ImageControls[CurrentCtrlIndex];

                ImageSource source = Images[CurrentSourceIndex];
                backImg.Source = source;
                // TransitionEffects has one entry and EffectIndex is not changed here, so this is
                // always Fade.
                TransitionType = TransitionEffects[EffectIndex]; //Currently changed to use only Fade effect
                // Resources keyed FadeOut and FadeIn must exist in the window; a missing key
                // yields null, and the call that follows throws inside this try.
                Storyboard fadeOutStoryboard = (Storyboard)this.Resources[string.Format("{0}Out", TransitionType)];
                fadeOutStoryboard.Clone().Begin(frontImg);
                Storyboard fadeInStoryboard = (Storyboard)this.Resources[string.Format("{0}In", TransitionType)];
                fadeInStoryboard.Begin(backImg);

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Hides the slideshow but keeps Images and both indexes, so setting playSlideshow back to
        /// true resumes from the same position.
        /// </summary>
        public void DisableSlideshow()
        {
            canvas.Visibility = Visibility.Hidden;
        }
        #endregion

        private void frmNavigation_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {

        }

    }
}
