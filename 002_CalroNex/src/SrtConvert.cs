/*
 * Converts an SRT subtitle file into a new UTF-16 SRT file and reports progress to a WPF progress
 * page as it goes. convertFile resets the shared progress values and hands off to ParseSRTFile.
 * That method counts the input's lines to size the progress bar, parses the cues with SrtParser,
 * and packs their text into one string with $=$ between cues and #=# between lines. It passes that
 * string through the Converter, splits the result back into captions and writes each one with the
 * timing of the cue at the same position. The reader, writer and progress values live in shared
 * App fields, and the loops check the background worker for cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;

using System.Windows.Threading;
using SubtitlesParser.Classes.Parsers;
using SubtitlesParser.Classes;


namespace CalroNex
{
    class SrtConvert
    {
        public int lineCount;
        /// <summary>
        /// First holds the input's line count from GetLineCount, then is reused as the index of the
        /// next caption into items and as the zero-based cue number.
        /// </summary>
        int cnt;
        /// <summary>
        /// Counts parsed cues for the reading-phase progress; nothing in this class resets it.
        /// </summary>
        int cnt1;
        Converter con = new Converter();
        public SrtConvert()
        {

        }
        /// <summary>
        /// Resets progress to zero, posts a preparing message to the progress page, then runs the
        /// whole parse-and-write pass.
        /// </summary>
        public void convertFile(string inputFile, string outputfile)
        {
            // Caption separator that ParseSRTFile appends after each cue's text.
            string[] tosplit = { "$=$" };
            App.ProgressValue = 0;
            App.ProgressMax = 0;
            StringBuilder DataString = new StringBuilder("");

            // Invoke blocks until the progress control's dispatcher thread has applied the update.
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
            }));
            ParseSRTFile(inputFile, outputfile, tosplit, DataString);

        }

        private void ParseSRTFile(string inputFile, string outputfile, string[] to_split, StringBuilder DataString)
        {


            try
            {

                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }
                // This first reader only counts lines and leaves the stream at its end, so it is
                // closed and a fresh reader is opened for parsing.
                App.reader = new System.IO.StreamReader(inputFile, System.Text.Encoding.Default);
                GetLineCount();
                App.reader.Close();
                App.reader = null;
                App.reader = new System.IO.StreamReader(inputFile, System.Text.Encoding.Default);
                // Passing false overwrites any existing output file, and Encoding.Unicode writes
                // UTF-16 little-endian.
                App.writer = new System.IO.StreamWriter(outputfile, false, System.Text.Encoding.Unicode);
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }
                if (App.writer != null && App.reader != null)
                {

                    string out_str = "";
                    // The percentages below divide cue counts by this line count, not by the
                    // number of cues.
                    App.ProgressMax = cnt;
                    cnt = 0;
                    List<SubtitleItem> items = new SrtParser().ParseStream(App.reader.BaseStream, System.Text.Encoding.Default);

                    foreach (var item in items)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        cnt1++;
                        string tempout = string.Join("#=#", item.Lines);

                        // Example: a cue with lines "Hi" and "there" appends "Hi#=#there$=$".
                        DataString.Append(tempout + "$=$");

                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)cnt1 / (float)App.ProgressMax) * 100);
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + ((int)(((float)cnt1 / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                        }));

                    }

                    out_str = DataString.ToString();

                    // StringSplitOptions.None keeps empty entries, such as the one after a
                    // trailing $=$, and the loop below skips them.
                    string[] captions = con.SplitRequest(out_str, "", "").Split(to_split, System.StringSplitOptions.None);
                    App.ObjPageObjects.ObjProgress.progressBar1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                    }));
                    // Restarts at zero so captions index items from the first cue.
                    cnt = 0;
                    foreach (string caption in captions)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        if (!string.IsNullOrEmpty(caption))
                        {
                            string start_str, end_str;
                            // Timing comes from items[cnt], and cnt advances only for written
                            // captions, so the k-th nonempty caption gets the k-th parsed cue's
                            // times.
                            Srt_Time(items, out start_str, out end_str);
                            string[] split_val = { "#=#" };

                            string[] captionLines = caption.Split(split_val, System.StringSplitOptions.None);

                            WriteToSrtOpFiles(captionLines, start_str, end_str);

                            cnt++;
                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)cnt / (float)App.ProgressMax) * 100);
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + ((int)(((float)cnt / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                            }));

                        }
                    }
                }

            }
            catch (System.Net.WebException)
            {
                // A network failure inside the try block is fatal: after the message, the main
                // window is closed and the application shut down on the UI thread.
                System.Windows.MessageBox.Show("Please Check Your Internet Connection. Error #5", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    App.mn.Close();
                    System.Windows.Application.Current.Shutdown();
                }));

            }
            catch (System.FormatException ex)
            {
                System.Windows.MessageBox.Show("Error in operation. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit path, including the early cancellation returns, closing
                // whichever reader and writer were opened.
                releaseOtherResources();

            }
        }

        private void WriteToSrtOpFiles(string[] lines, string start_str, string end_str)
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
            {
                return;
            }
            // cnt is incremented only after this call, so cue numbers start at 1.
            App.writer.WriteLine(cnt + 1);
            App.writer.Write(start_str);
            App.writer.Write(" --> ");
            App.writer.Write(end_str);
            App.writer.Write(App.writer.NewLine);


            // Option 3 cuts each line just before its last '%', or if there is none its last '0',
            // or else its last '1', and turns literal backslash-r pairs into carriage returns.
            // Example: "ab%cd" becomes "ab", and "x10y" becomes "x1".
            if (App.conversionInfo.conversionOption == 3)
            {

                for (int i = 0; i < lines.Length; i++)
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    {
                        break;
                    }
                    if (lines[i].Contains("%"))
                    {
                        lines[i] = (lines[i].Substring(0, lines[i].LastIndexOf('%')).Replace("\\r", "\r"));
                    }
                    else if (lines[i].Contains("0"))
                    {
                        lines[i] = (lines[i].Substring(0, lines[i].LastIndexOf('0')).Replace("\\r", "\r"));
                    }
                    else if (lines[i].Contains("1"))
                    {
                        lines[i] = (lines[i].Substring(0, lines[i].LastIndexOf('1')).Replace("\\r", "\r"));
                    }
                    else
                        lines[i] = lines[i].Replace("\\r", "\r");
                }


            }
            foreach (string line in lines)
            {
                App.writer.WriteLine(line);
            }
            // The blank line ends the cue as SRT requires.
            App.writer.Write(App.writer.NewLine);
        }

        private void Srt_Time(List<SubtitleItem> items, out string start_str, out string end_str)
        {
            // hh is the TimeSpan hours component, so 25 hours prints as 01.
            TimeSpan ts = TimeSpan.FromMilliseconds(items[cnt].StartTime);
            // 3723004 ms gives "01:02:03,004".
            start_str = ts.ToString("hh\\:mm\\:ss\\,fff");
            TimeSpan ts1 = TimeSpan.FromMilliseconds(items[cnt].EndTime);
            end_str = ts1.ToString("hh\\:mm\\:ss\\,fff");
        }
        /// <summary>
        /// Closes the shared reader and writer but leaves the fields set.
        /// </summary>
        public void releaseOtherResources()
        {

            if (App.reader != null)
                App.reader.Close();
            if (App.writer != null)
                App.writer.Close();
        }
        /// <summary>
        /// Counts lines by reading until Peek reports end of stream, adding to cnt without
        /// resetting it. A cancellation leaves a partial count.
        /// </summary>
        public void GetLineCount()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
            {
                return;
            }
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
    }
}
