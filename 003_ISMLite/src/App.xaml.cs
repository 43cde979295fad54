/*
 * Keeps a single instance of the application running and starts its WPF user interface. Main shows
 * a splash screen, loads the XAML resources and main window URI, and runs the application.
 * OnStartup claims a system-wide named mutex and shuts down if it already exists, and OnExit
 * releases the mutex only when this process owns it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace ISMLite
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Holds the named mutex only while this process owns it; null means there is nothing to
        /// release on exit.
        /// </summary>
        private Mutex _instanceMutex = null;
        /// <summary>
        /// Makes InitializeComponent do nothing after its first call.
        /// </summary>
        private bool _contentLoaded;

        protected override void OnStartup(StartupEventArgs e)
        {

           
            bool isCreated;

            _instanceMutex = new Mutex(
                                    true,
                                    @"Global\ControlPanel",
                                    out isCreated);

            if (!isCreated)
            {
                // When the mutex already existed this process does not own it, so clearing the
                // field stops OnExit from calling ReleaseMutex, which throws for a thread that
                // does not own the mutex.
                _instanceMutex = null;
                MessageBox.Show(
                    CreateHiddenWindow(),
                    "ISM basic already running",
                    "ISM basic",
                    MessageBoxButton.OK);
                Current.Shutdown();
                return;
            }
            base.OnStartup(e);
        }

        Window CreateHiddenWindow()
        {
            // A transparent 1x1 borderless window, kept out of the taskbar, serves as the message
            // box owner.
            Window win = new Window();
            win.AllowsTransparency = true;
            win.Background = Brushes.Transparent;
            win.WindowStyle = WindowStyle.None;
            win.Top = 0;
            win.Left = 0;
            win.Width = 1;
            win.Height = 1;
            win.ShowInTaskbar = false;
            win.Show();
            return win;

        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_instanceMutex != null)
            {
                _instanceMutex.ReleaseMutex();
            }
           
            base.OnExit(e);
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("ISMLiteMain.xaml", System.UriKind.Relative);

            System.Uri resourceLocater = new System.Uri("/ISMBasic;component/app.xaml", System.UriKind.Relative);

            //Loads component
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
        }

        [
            System.Diagnostics.DebuggerNonUserCode(),
            System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"),
            System.STAThread()
        ]

        public static void Main()
        {
            SplashScreen splashScreen = new SplashScreen("images/ismofficesetup.bmp");
            // Passing true lets the splash screen close itself once the application has started.
            splashScreen.Show(true);

            ISMLite.App app = new ISMLite.App();
            app.InitializeComponent();
            app.Run();

        }
    }
}
