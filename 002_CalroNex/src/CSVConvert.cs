/*
 * Converts a text file through the Converter, line by line, and writes the result as a UTF-16 file
 * while reporting progress on the UI. convertFile reads the input once through GetLineCount to
 * size the progress bar, then reopens it and joins every line with the "$=$" separator. It sends
 * the whole text to SplitRequest and splits the reply back into lines; when the conversion option
 * is 3 it instead converts each comma-separated cell on its own and trims the results. The reader,
 * writer and progress values live on App and are shared with GetLineCount and
 * releaseOtherResources, so GetLineCount must run only after App.reader is open. A pending
 * cancellation on the background worker stops each loop, and releaseOtherResources runs in finally
 * to close both streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;

namespace CalroNex
{
    class CSVConvert
    {
        /// <summary>
        /// Converter whose SplitRequest does the text conversion, both for the whole-file path and
        /// for the per-cell path.
        /// </summary>
        Converter con = new Converter();
        public int lineCount;
        /// <summary>
        /// Line counter shared by GetLineCount and convertFile: it first holds the total line
        /// count, then is reset to count lines read, and later lines written.
        /// </summary>
        int cnt;

        /// <summary>
        /// UI updates go through Dispatcher.Invoke, which runs them on the progress control's
        /// thread and waits for them, so each closure reads cnt as it is at that moment.
        /// </summary>
        public void convertFile(string inputFile, string outputfile)
        {
            // Separator placed between lines before the text is sent to SplitRequest, and used to
            // split the reply back into lines.
            string[] splitter_str = new string[] { "$=$" };
            App.ProgressValue = 0;
            App.ProgressMax = 0;

            StringBuilder stb = new StringBuilder("");
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
            })); 

            try
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    return;
                // This first pass only counts lines to set ProgressMax; it leaves the reader at
                // the end of the file, so the reader is closed and opened again below to read from
                // the start.
                App.reader = new StreamReader(inputFile,Encoding.Default);
                GetLineCount();

                App.ProgressMax = cnt;                
                App.reader.Close();
                App.reader = null;
                App.reader = new StreamReader(inputFile, Encoding.Default);

                // Output is written as UTF-16 (Encoding.Unicode) and replaces any existing file,
                // while input is read with the system default code page.
                App.writer = new StreamWriter(outputfile, false, Encoding.Unicode);

                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    return;

                if (App.writer != null)
                {
                    string[] outputData = { "" };
                    string joinedLines = "";
                    string inputLine = "";
                    cnt = 0;
                    while (App.reader.Peek() != -1)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            break;
                        cnt += 1;
                        inputLine = App.reader.ReadLine();
                         
                        // Each line gets a trailing separator, so lines "a" and "b" join into
                        // "a$=$b$=$".
                        stb.Append(inputLine + splitter_str[0]);

                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                        {
                            // Percent is lines read over the counted total, truncated: 25 of 200
                            // lines gives 12.5, shown as 12.
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)cnt / (float)App.ProgressMax * 100); //Convert to buffer value 1 - 100 for convenince
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + ((int)((float)cnt / (float)App.ProgressMax * 100)).ToString() + " % Completed";//Convert to buffer value, 1 - 100 for convenince
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                        })); 
                    }

                    // ProgressMax becomes the number of lines actually read, which is smaller than
                    // the first count if cancellation stopped the loop.
                    App.ProgressMax = cnt;
                    joinedLines = stb.ToString();

                    // The whole text goes to SplitRequest in one call with empty font type and
                    // script code, and the reply is split on the same separator; the output lines
                    // are whatever segments the reply contains.
                    outputData = con.SplitRequest(joinedLines, "", "").Split(splitter_str, StringSplitOptions.None);

                    //Convert transliteration data
                    if (App.conversionInfo.conversionOption == 3)
                    {
                        // Option 3 replaces the result above: the original lines are split again,
                        // and each comma-separated cell goes through SplitRequest on its own.
                        string translatedLines = "";
                        List<string> fulLines = joinedLines.Split(splitter_str, StringSplitOptions.None).ToList();
                        foreach (var line in fulLines)
                        {
                            // Each cell is rebuilt with a trailing comma and each line with a
                            // trailing separator, so "a,b" becomes "A,B,$=$" before the trailing
                            // comma is cut below.
                            List<string> col = line.Split(',').ToList();
                            foreach (var item in col)
                            {
                                var cellText = con.SplitRequest(item, "", "");
                                // Only the first separator-delimited segment of the reply is kept
                                // for the cell.
                                cellText = cellText.Split(splitter_str, StringSplitOptions.None).First();
                                // The reply is cut at its last '%'; if there is none, at its last
                                // '0'; failing that, at its last '1'. The cut drops that character
                                // and everything after it, and any literal "\r" sequence becomes a
                                // carriage return.
                                if (cellText.Contains("%"))
                                {
                                    cellText = cellText.Substring(0, cellText.LastIndexOf('%')).Replace("\\r", "\r");
                                }
                                else if (cellText.Contains("0"))
                                {
                                    cellText = cellText.Substring(0, cellText.LastIndexOf('0')).Replace("\\r", "\r");
                                }
                                else if (cellText.Contains("1"))
                                {
                                    cellText = cellText.Substring(0, cellText.LastIndexOf('1')).Replace("\\r", "\r");
                                }
                                else
                                {
                                    cellText = cellText.Replace("\\r", "\r");
                                }

                                // A second cut drops everything from the last '.', so "ab.c%d"
                                // becomes "ab.c" and then "ab".
                                if (cellText.Contains("."))
                                {
                                    cellText = cellText.Substring(0, cellText.LastIndexOf('.')).Replace("\\r", "\r");
                                }
                                translatedLines += cellText;
                                translatedLines += ",";
                            }
                            translatedLines += splitter_str[0];
                        }
                        // Splitting on the separator gives one entry per line, plus an empty final
                        // entry from the trailing separator.
                        outputData = translatedLines.Split(splitter_str, StringSplitOptions.None);

                        for (int i = 0; i < outputData.Length; i++)
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                break;
                            var lineText = outputData[i];
                            // Removes the comma added after the last cell, so "A,B," becomes
                            // "A,B"; an entry with no comma, such as the empty final one, is left
                            // as is.
                            if (lineText.Contains(","))
                            {
                                lineText = lineText.Substring(0, lineText.LastIndexOf(',')).Replace("\\r", "\r");

                            }
                            outputData[i] = lineText;
                        }
                    }
                    // Resets the bar before the saving phase, which counts from zero again against
                    // ProgressMax.
                    App.ObjPageObjects.ObjProgress.progressBar1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                    })); 
                    cnt = 0;
                    foreach (var lines in outputData)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            break;                    
                            cnt += 1;
                            // Each entry is written with WriteLine, so the output ends with a line
                            // break.
                            App.writer.WriteLine(lines);
                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                            {
                                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)cnt / (float)App.ProgressMax * 100); //Convert to buffer value 1 - 100 for convenince
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + ((int)((float)cnt / (float)App.ProgressMax * 100)).ToString() + " % Completed";//Convert to buffer value, 1 - 100 for convenince
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                            }));                    
                    }
                }

                }
                catch (System.Net.WebException)
                {
                    // A WebException anywhere in the conversion shows a message, then closes the
                    // main window and shuts the application down on the UI thread.
                    MessageBox.Show("Please Check Your Internet Connection. Error #26", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Application.Current.Dispatcher.Invoke(new Action(delegate ()
                    {
                        App.mn.Close();
                        Application.Current.Shutdown();
                    }));
                }
                catch (Exception)
                {
                // Any other exception only shows a message; the streams are still closed in
                // finally, which keeps whatever was already written.
                MessageBox.Show("Error in operation. Error #27", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }finally
            {
                releaseOtherResources();
            }
        }
       
        /// <summary>
        /// Closes whichever of the shared reader and writer exists; closing the writer flushes its
        /// buffered text, so the output file is complete only after this runs. The fields are left
        /// non-null.
        /// </summary>
        public void releaseOtherResources()
        {
            if (App.reader != null)
                App.reader.Close();
            
            if (App.writer != null)
                App.writer.Close();
        }

        /// <summary>
        /// Counts the remaining lines of App.reader by reading them, adding to cnt rather than
        /// resetting it. It leaves the reader at end of file, or wherever cancellation stopped it.
        /// </summary>
        public void GetLineCount()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                return;
            while (App.reader.Peek() != -1)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    break;
                cnt += 1;               
                string tmp = App.reader.ReadLine();
            }
        }
    }
}
