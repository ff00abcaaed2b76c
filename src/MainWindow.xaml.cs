using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;

namespace FFT
{
    public sealed partial class MainWindow : Window, IDisposable
    {
        private static System.Windows.Controls.Image _startupimg;
        Timer _timer;
        int i;

        public MainWindow()
        {
            (Application.Current as App).JavaPath = CheckAndSetJava();

            string dir = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // Relative paths, such as the splash images, resolve against the executable's folder.
            Directory.SetCurrentDirectory(dir);

            // When the splash is off, InitializeComponent never runs, so the named controls stay
            // null.
            if ( !ShowSplashScreen())
            {
                StartFuelbedSelector();
            }
            else
            {
                InitializeComponent();
                _startupimg = this.fftstartup;
                // Fires at once and then every 2 seconds on a pool thread. The first tick shows
                // green0.jpg, and the second shows the instructions image and stops the timer.
                _timer = new Timer(new TimerCallback(OnTimerElapsed), new object(), 0, 2000);
            }
        }

        private void OnTimerElapsed(object state)
        {
            if (i == 1)
            {
                _timer.Dispose();
            }
            // The callback runs off the UI thread. Invoke is synchronous, so i is updated before
            // the next tick reads it.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(DisplayStartUpImage));
            }
        }

        public void DisplayStartUpImage()
        {
            String fileRandom;
            BitmapImage _image = new BitmapImage();

            // i is only changed on the UI thread.
            i = i + 1;

            if(i == 1)
            {
                fileRandom = "green0.jpg";
            }
            else{
                fileRandom = "green0instructions.jpg";
            }

            _image.BeginInit();
            _image.UriSource = new Uri(@"Images/splash/" + fileRandom, UriKind.Relative);
            _image.EndInit();

            //This is how you change the image
            _startupimg.Source = _image;
        }

        /// <summary>
        /// When the app should startup without the splash screen.
        /// </summary>
        private void StartFuelbedSelector()
        {
            var w = new FuelbedSelector();

            // Can't just 'Hide()' because that results in Environment.Exit only being called when
            // all Windows are closed via 'Close()' and not just hidden. As a result, when the main
            // windows is closed without the splash screen being shown, then the process remains
            // in memory until one of its child Windows are closed. If you get an exception here,
            // just keep in mind that it may not be due to the windows not being hidden.
            this.Close();
            try
            {
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("Exception starting fuelbed selector", ex, null);
            }
        }

        /// <summary>
        /// Should we show the splash screen at all?
        /// </summary>
        /// <returns></returns>
        private bool ShowSplashScreen()
        {
            string val = WindowUtils.GetAppConfigElement(Constants.CONFIG_SHOWSPLASH);
            // Any value other than "0", including a missing one, shows the splash.
            return ! "0".Equals(val);
        }

        /// <summary>
        /// Call method for button to pop something upIndicate developement is not complete in a certain section
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnderConstruction(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("This feature is not yet complete", "Under construction...");
        }


        /// <summary>
        /// Kind of ugly name, squelch the splash screen if the user en-checked the CB
        /// and stop trying to use this MainWindow again. It should disappear.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FBSelector(object sender, RoutedEventArgs e)
        {
            if (this.checkboxNoSplash.IsChecked.Value)
            {
                WindowUtils.SaveConfigElement(Constants.CONFIG_SHOWSPLASH, "0");
            }
            WindowUtils.FTTrace("Leaving checkboxNoSplash ...");
            StartFuelbedSelector();
        }

        private string CheckAndSetJava()
        {
            string path = "";
            if (!WindowUtils.JavaOnPath("java"))
            {
                // A JavaHome saved in FFT.xml, by hand or by an earlier search, is used first.
                path = WindowUtils.GetAppConfigElement(Constants.CONFIG_JAVA_PATH);
                if (path.Count() == 0)
                {
                    path = WindowUtils.FindJavaExe();
                    // An empty result means no java was found, and nothing is saved.
                    if (path.Count() > 0)
                    {
                        WindowUtils.SaveConfigElement(Constants.CONFIG_JAVA_PATH, path);
                    }
                }
            }
            return path;
        }

        public void Dispose()
        {
            // With the splash switched off no timer was made.
            _timer?.Dispose();
        }
    }
}
