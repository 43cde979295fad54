/*
 * Runs database table conversions on a BackgroundWorker and drives the progress page's bar, labels
 * and buttons. Translate picks a converter by App.fType on the worker thread, and
 * RunWorkerCompleted then shows App.status and re-enables navigation. _busy is a pause gate: the
 * worker opens it on start, and Cancel closes it while the confirmation box is up, then opens it
 * again, adding CancelAsync on Yes. For file conversions, Cancel acts on the file-conversion
 * page's worker and gate instead, the ones PptxFileConverter checks. CheckStatus polls App's
 * static progress fields on the UI thread until App.IsProcessing turns false.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;



namespace CalroNex
{
    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class Progress : Page
    {
        /// <summary>
        /// Started from Page_Loaded. It supports cancellation, which btnCancel_Click requests.
        /// </summary>
        public BackgroundWorker backgroundWorker1 = new BackgroundWorker();
        /// <summary>
        /// Starts closed (false), and backgroundWorker1_DoWork opens it. A reset gate blocks any
        /// thread waiting on it; a set gate lets such threads through.
        /// </summary>
        public readonly ManualResetEvent _busy = new ManualResetEvent(false);
        MainWindow mnWnd;

        public Progress(MainWindow mn)
        {
            this.InitializeComponent();
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
            backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            mnWnd = mn;
            // Home stays disabled until the worker finishes or the conversion is cancelled.
            btnHome.IsEnabled = false;
        }

        void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Opens the gate before the work starts, so a waiting converter does not block on the
            // initial closed state.
            _busy.Set();
            Translate();
        }
        /// <summary>
        /// Page_Loaded starts the worker from the UI thread, so BackgroundWorker raises this event
        /// there and the controls can be set directly.
        /// </summary>
        void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mnWnd.btnClose.IsEnabled = true;
            btnHome.IsEnabled = true;
            lblProgress.Content = App.status;
            // Only a failed conversion clears the percentage and the bar; other statuses leave the
            // last progress on screen. The status is then cleared for the next run.
            if (App.status == "Conversion Failed.")
            {
                lblProgressPerc.Content = "";
                progressBar1.Value = 0;
            }
            App.status = "";
            btnCancel.IsEnabled = false;
        }
        void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Closing the gate pauses any worker at its next wait on it; ResumeWorker reopens it.
        /// </summary>
        public void PauseWorker()
        {
            _busy.Reset();
        }

        public void ResumeWorker()
        {
            _busy.Set();
        }

        /// <summary>
        /// Runs on the worker thread. A converter that returns false sets App.status to "Conversion
        /// Failed."; an fType other than the three database kinds does nothing.
        /// </summary>
        public void Translate()
        {
            if (App.fType == "mssql")
            {
                MSSQLTableConverter c=new MSSQLTableConverter();
                bool iscompleted = c.Convert();
                if (!iscompleted)
                {
                    App.status = "Conversion Failed.";
                }
            }
            else if (App.fType == "mysql")
            {
                MySQLTableConverter c = new MySQLTableConverter();
                bool iscompleted = c.Convert();
                if (!iscompleted)
                {
                    App.status = "Conversion Failed.";
                }
            }
            else if (App.fType == "oracle")
            {
                OracleTableConverter c = new OracleTableConverter();
                bool iscompleted = c.Convert();
                if (!iscompleted)
                {
                    App.status = "Conversion Failed.";
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Close stays disabled while a conversion runs; RunWorkerCompleted and a confirmed
            // cancel enable it again.
            mnWnd.btnClose.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                    new Action(
                                        delegate()
                                        {
                                            mnWnd.btnClose.IsEnabled = false;
                                        }
                                    ));
            // && binds tighter than ||, so this reads: the worker is idle and fType is one of the
            // three database kinds. The IsBusy check keeps a second RunWorkerAsync from starting
            // while the worker runs.
            if (!App.ObjPageObjects.ObjProgress.backgroundWorker1.IsBusy && App.fType=="mssql" || !App.ObjPageObjects.ObjProgress.backgroundWorker1.IsBusy && App.fType == "mysql" || !App.ObjPageObjects.ObjProgress.backgroundWorker1.IsBusy && App.fType == "oracle")
            {
                App.ObjPageObjects.ObjProgress.backgroundWorker1.RunWorkerAsync();  
            }
        }

        public void CheckStatus()
        {
            // Invoke blocks the caller until the loop below ends, and the whole loop runs on the
            // UI thread.
            this.Dispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Action(
                                delegate() {
                                    while (App.IsProcessing)
                                    {
                                        lblProgress.Content = App.status;
                                        if (App.ProgressMax != 0)
                                        {
                                            // The percentage comes from App's counters; for
                                            // example, ProgressValue 25 of ProgressMax 200 gives
                                            // (int)(0.125*100) = 12. It is skipped while
                                            // ProgressMax is 0.
                                            lblProgressPerc.Content = ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                                            lblProgressPerc.UpdateLayout();
                                        }
                                        // IsSetMax and ResetProgressBar are one-shot requests:
                                        // each is acted on once and cleared here.
                                        if (App.IsSetMax)
                                        {
                                            progressBar1.Maximum = App.ProgressMax;
                                            App.IsSetMax = false;
                                        }
                                        if (App.ResetProgressBar == true)
                                        {
                                            progressBar1.Value = 0;
                                            App.ResetProgressBar = false;
                                        }
                                        if (App.ProgressValue > 0)
                                        {
                                            progressBar1.Value = App.ProgressValue;
                                        }
                                        // The loop runs on the UI thread: lets the window repaint
                                        // and take clicks (Cancel ends the loop) between polls.
                                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(delegate() { }));
                                        // Polls about ten times a second.
                                        System.Threading.Thread.Sleep(100);
                                    }
                                    // Sets the final label text once App.IsProcessing is false.
                                    if (App.status == "Conversion complete")
                                    {
                                        lblProgress.Content = "Finished.";
                                        lblProgress.UpdateLayout();
                                    }
                                    if (App.status == "Conversion cancelled")
                                    {
                                        lblProgress.Content = "Conversion Cancelled.";
                                        lblProgress.UpdateLayout();
                                        lblProgressPerc.Content = "";
                                    }
                                }
                            ));
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // Navigates back to the home page and resets the conversion-type radio buttons to data
            // conversion. With fType cleared, a later Page_Loaded finds no database kind and
            // starts nothing.
            this.mnWnd.frmNavigation.Content = App.ObjPageObjects.ObjHome;
            App.fType = "";
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsEnabled = true;
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsChecked = true;
            App.ObjPageObjects.ObjFileConversion.radioTransliteration.IsChecked = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Disabled at once so a second click cannot open another confirmation.
            btnCancel.IsEnabled = false;
            if (App.fType == "mssql" || App.fType=="mysql" || App.fType == "oracle")
            {
                // Pauses the matching worker while the user decides: database kinds use this
                // page's gate, other kinds the file-conversion page's gate.
                _busy.Reset();
            }
            else
            {
                App.ObjPageObjects.ObjFileConversion._busy.Reset();
            }
            if (MessageBox.Show("Are You Sure You Want to Cancel The Conversion?", "Confirm Cancel", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (App.fType == "mssql" || App.fType == "mysql" || App.fType == "oracle")
                {
                    // The gate is opened before CancelAsync so a paused worker wakes, sees
                    // CancellationPending and stops.
                    _busy.Set();
                    backgroundWorker1.CancelAsync();
                }
                else
                {
                    App.ObjPageObjects.ObjFileConversion._busy.Set();
                    App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancelAsync();
                }
                // Setting App.IsProcessing to false lets the CheckStatus loop finish.
                App.IsProcessing = false;
                App.status = "Conversion cancelled";
                lblProgress.Dispatcher.Invoke(
		                       System.Windows.Threading.DispatcherPriority.Normal,
		                       new Action(
		                           delegate()
		                            {
		                                lblProgress.Content = "Conversion Cancelled.";
                                    }
		                       ));
                btnHome.Dispatcher.Invoke(
                                       System.Windows.Threading.DispatcherPriority.Normal,
                                       new Action(
                                           delegate ()
                                           {
                                               btnHome.IsEnabled = true;
                                           }
                                       ));
                mnWnd.Dispatcher.Invoke(
                                       System.Windows.Threading.DispatcherPriority.Normal,
                                       new Action(
                                           delegate ()
                                           {
                                               mnWnd.btnClose.IsEnabled = true;
                                           }
                                       ));
            }
            else
            {
                // On No, the gate is reopened, the paused worker carries on, and Cancel is enabled
                // again.
                if (App.fType == "mssql" || App.fType == "mysql" || App.fType == "oracle")
                {
                    _busy.Set();
                }
                else
                {
                    App.ObjPageObjects.ObjFileConversion._busy.Set();
                }
                btnCancel.IsEnabled = true;
                return;
            }
        }
    }
}
