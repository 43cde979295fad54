/*
 * Converts a plain text file through Converter.SplitRequest and writes the result as UTF-16 text.
 * convertFile first calls GetLineCount, which counts input lines into the shared cnt field to size
 * the progress bar. It then reopens the input, joins the non-empty lines with a "$=$" marker into
 * one request, splits the returned text on that marker and writes each piece as a line. Progress
 * goes to the progress window through its dispatcher, and the background worker's cancellation
 * flag is checked at each stage. releaseOtherResources closes the shared App reader and writer on
 * every exit.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace CalroNex
{
    class TextConvert
    {
        public int lineCount = 0;
        /// <summary>
        /// Shared by GetLineCount and convertFile: it first holds the input's line count, then is
        /// reset and reused as the position counter for the reading and writing loops.
        /// </summary>
        private int cnt = 0;
        private Converter con = new Converter();
        public TextConvert()
        {

        }
        public void convertFile(string inputFile, string outputfile)
        {
            // Marker placed after each line so the whole file reaches the converter as one string
            // and can be cut back into pieces afterwards.
            String[] to_split = { "$=$" };
            App.ProgressValue = 0;
            App.ProgressMax = 0;
            StringBuilder DataString = new StringBuilder("");
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
            }));
            try
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }
                App.reader = new StreamReader(inputFile, Encoding.Default);
                GetLineCount();
                // Counting left the first reader at the end of the file, so a second reader is
                // opened to read the lines again from the start.
                App.reader.Close();
                App.reader = null;
                App.reader = new StreamReader(inputFile, Encoding.Default);
                // Output is always UTF-16 (Encoding.Unicode), and append is false, so any existing
                // output file is overwritten.
                App.writer = new StreamWriter(outputfile, false, System.Text.Encoding.Unicode);
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }
                if (App.writer != null && App.reader != null)
                {
                    string[] words = { };
                    string str = "";
                    App.ProgressMax = cnt;
                    cnt = 0;
                    while (App.reader.Peek() != -1)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        cnt++;
                        String line = App.reader.ReadLine();
                        // Empty lines add no piece to the request.
                        if(line.Length != 0)
                        {
                            DataString.Append(line + "$=$");
                        }

                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)cnt / (float)App.ProgressMax) * 100);
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + (int)(((float)cnt / (float)App.ProgressMax) * 100) + " % Completed";
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                        }));
                    }

                    str = DataString.ToString();
                    // SplitRequest gets an empty font type and script code;
                    // StringSplitOptions.None keeps empty pieces, so a marker at the very end
                    // yields an empty last piece.
                    words = con.SplitRequest(str, "", "").Split(to_split, StringSplitOptions.None);
                    App.ObjPageObjects.ObjProgress.progressBar1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                    }));
                    cnt = 0;
                    // Option 3 cuts each piece before its last '%', or if there is none its last
                    // '0', else its last '1', then before its last '.', and turns each literal
                    // backslash-r pair into a carriage return. For example "x.y0" has no '%', is
                    // cut at '0' to "x.y", then at '.' to "x".
                    if (App.conversionInfo.conversionOption == 3)
                    {
                        for (int i = 0; i < words.Length; i++)
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            {
                                break;
                            }
                            if (words[i].Contains("%"))
                            {
                                words[i] = words[i].Substring(0, words[i].LastIndexOf('%')).Replace(@"\r", "\r");
                            }
                            else if (words[i].Contains("0"))
                            {
                                words[i] = words[i].Substring(0, words[i].LastIndexOf('0')).Replace(@"\r", "\r");
                            }
                            else if (words[i].Contains("1"))
                            {
                                words[i] = words[i].Substring(0, words[i].LastIndexOf('1')).Replace(@"\r", "\r");
                            }
                            else
                            {
                                words[i] = words[i].Replace(@"\r", "\r");
                            }
                            if (words[i].Contains("."))
                            {
                                words[i] = words[i].Substring(0, words[i].LastIndexOf('.')).Replace(@"\r", "\r");
                            }
                        }
                    }
                    // Each piece becomes one output line; saving progress divides the piece count
                    // by the input's line count, the same maximum used while reading.
                    foreach (string word in words)
                    {
                        cnt++;
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        App.writer.WriteLine(word);
                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)cnt / (float)App.ProgressMax) * 100);
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + (int)(((float)cnt / (float)App.ProgressMax) * 100) + " % Completed";
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                        }));
                    }
                }
            }
            catch (System.Net.WebException)
            {
                // A network failure shows a message, then closes the main window and shuts the
                // application down on the UI thread; any other error shows a message and the
                // method returns.
                MessageBox.Show("Please Check Your Internet Connection. Error #5", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    App.mn.Close();
                    Application.Current.Shutdown();
                }));

            }
            catch (Exception e)
            {
                MessageBox.Show("Error in operation. Error #6", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit, including the early cancellation returns.
                releaseOtherResources();
            }
        }
        /// <summary>
        /// Closes whichever shared App reader and writer exist; the fields still refer to the
        /// closed objects afterwards.
        /// </summary>
        public void releaseOtherResources()
        {
            if (App.reader != null)
            {
                App.reader.Close();

            }
            if (App.writer != null)
            {
                App.writer.Close();
            }
        }
        /// <summary>
        /// Reads lines only to count them into cnt, which is added to and not reset here; the
        /// reader ends at the end of the file or where cancellation stopped it.
        /// </summary>
        public void GetLineCount()
        {
            while (App.reader.Peek() != -1)
            {

                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    break;
                }
                cnt++;
                App.reader.ReadLine();
            }
        }
        /// <summary>
        /// Any failure to open, such as a missing file or missing permission as well as a lock held
        /// elsewhere, returns false; on success the using block closes the file again.
        /// </summary>
        public bool IsFileReady(string sFilename)
        {
            // If the file can be opened for exclusive access it means that the file
            // is no longer locked by another process.
            try
            {
                using (FileStream inputStream = System.IO.File.Open(sFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    inputStream.Flush();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

}
