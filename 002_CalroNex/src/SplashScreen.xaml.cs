/*
 * Keeps the program to one running instance with a named mutex, tests network access by DNS
 * lookups, picks a set of service hosts at random, then loads font XML and locale lists on a
 * background worker before opening the main window. A failure at any step shows a message and
 * shuts the application down. Window_Loaded does the checks on the UI thread; the worker only
 * fetches data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Net;

namespace CalroNex
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        /// <summary>
        /// Static so the named mutex stays referenced for the whole run; if the Mutex were
        /// collected, its handle would close and free the name for another instance.
        /// </summary>
        private static Mutex m_Mutex = null;
        public BackgroundWorker backgroundWorker1 = new BackgroundWorker();
        public SplashScreen()
        {
            InitializeComponent();
            // DoWork fetches service data off the UI thread, and RunWorkerCompleted then opens the
            // main window.
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
        }

        void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Converter c = new Converter();
                // Font XML and both locale lists go into App's static fields for the rest of the
                // program; a failure in any of the three calls ends the program.
                App.xmlData = c.GetFontXMLReq();
                App.supported_locales = c.GetSuppoertedLocalesReq();
                App.supported_translation_locales = c.GetSuppoertedTranslationLocalesReq();
            }

            catch (Exception ex)
            {
                // The message box is shown from the worker thread. Closing and shutdown go through
                // the window's Dispatcher because only the UI thread may touch the window.
                MessageBox.Show(ex.Message  , "Error #100", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Dispatcher.Invoke(
                                       System.Windows.Threading.DispatcherPriority.Normal,
                                       new Action(
                                           delegate ()
                                           {
                                               Close();
                                               App.Current.Shutdown();
                                           }
                                       ));
            }
           
        }

        /// <summary>
        /// Shows the main window and hides the splash rather than closing it.
        /// </summary>
        void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MainWindow mn = new MainWindow();
            mn.Show();
            this.Hide();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                bool result;

                // result is true only when this process created the mutex; a second copy of the
                // program gets false and closes.
                m_Mutex = new System.Threading.Mutex(false, "CalroNexMutex", out result);
                if (result)
                {
                    // A DNS lookup of a public host name serves as the test for internet access.
                    if (HasConnection() == true)
                    {
                        int i;
                        Random r = new Random();
                        // The three lists are indexed together, so one index picks the data
                        // conversion, transliteration and translation services as a set.
                        List<string> dataConvURLList = new List<string>() { "http://service-a.example", "http://service-a.example", "http://service-a.example" };
                        List<string> tranliteratoinURLList = new List<string>() { "http://service-b.example", "http://service-b.example", "http://service-b.example" };
                        List<string> translationURLList = new List<string>() { "https://service-c.example", "https://service-c.example", "https://service-c.example" };
                        // Up to 10 random tries. If none resolves, the program ends with a message.
                        for (i=0;i<10;i++)
                        {
                            // r.Next(0, 2) returns 0 or 1.
                            int index = r.Next(0, 2);
                            string host = dataConvURLList[index].Remove(0,7);
                            if (HasConnection(host) == true)
                            {
                                App.curr_URL_DataConversion = dataConvURLList[index];
                                App.curr_URL_Transliteration = tranliteratoinURLList[index];
                                App.curr_URL_Translation = translationURLList[index];
                                // Starts the data download only after a host resolves; break
                                // leaves i below 10.
                                backgroundWorker1.RunWorkerAsync();
                                break;
                            }
                        }
                        // i reaches 10 only when all ten tries failed to resolve.
                        if (i == 10)
                        {
                            MessageBox.Show("The Conversion Server Is Not Reachable. Please Try Again Later.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            this.Dispatcher.Invoke(
                                           System.Windows.Threading.DispatcherPriority.Normal,
                                           new Action(
                                               delegate()
                                               {
                                                   Close();
                                                   App.Current.Shutdown();
                                               }
                                           ));
                        }
                    }
                    else
                    {
                        MessageBox.Show("No Active Internet Connection Is Available. Please Connect to Internet.","Error",MessageBoxButton.OK, MessageBoxImage.Error);
                        this.Dispatcher.Invoke(
                                       System.Windows.Threading.DispatcherPriority.Normal,
                                       new Action(
                                           delegate()
                                           {
                                               Close();
                                               App.Current.Shutdown();
                                           }
                                       ));
                    }
                }
                else
                {
                    MessageBox.Show(this, "The application is already running.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Close();
                }
            }
            catch (Exception t)
            {
                MessageBox.Show(t.Message, "Error #1", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Dispatcher.Invoke(
                                       System.Windows.Threading.DispatcherPriority.Normal,
                                       new Action(
                                           delegate ()
                                           {
                                               Close();
                                           }
                                       ));
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// True when the name resolves. Any exception from Dns.GetHostEntry, for example with no
        /// network, gives false.
        /// </summary>
        public static bool HasConnection()
        {
            try
            {
                System.Net.Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The same check for a given host name.
        /// </summary>
        public bool HasConnection(string hostName)
        {
            try
            {
                System.Net.Dns.GetHostEntry(hostName);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
