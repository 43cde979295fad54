/*
 * Converts the text of every non-empty cell in an Excel workbook and saves a converted copy,
 * driving Excel through COM interop. convertFile first calls convertData, which opens the
 * workbook, gathers all cell texts joined by "$=$", sizes the progress bar from the used ranges
 * and closes Excel. It then sends the text to SplitRequest in one call and fills the Data
 * dictionary from original text to converted text by position. convertFile opens the workbook
 * again, replaces each cell whose text is a key in Data, sets the font and saves under the output
 * name. The Excel objects are held in shared App fields and released in reverse order after each
 * pass, and both passes wait on _busy and stop on a pending cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using  Excel = Excel8.Interop;
using System.Windows;
using System.Text;

namespace CalroNex
{ 
    class ExcelConvert
    {
        /// <summary>
        /// Used range of the current sheet, kept as a field so the finally blocks can release it.
        /// </summary>
        Excel.Range usedRange;
        /// <summary>
        /// Reused in turn for the column set, the row set and then each cell.
        /// </summary>
        Excel.Range xrange;
        Converter con = new Converter();
        /// <summary>
        /// Maps original cell text to converted text; convertData fills it and convertFile reads
        /// it, and nothing here clears it.
        /// </summary>
        Dictionary<string, string> Data = new System.Collections.Generic.Dictionary<string, string>();

        public ExcelConvert() { }

        /// <summary>
        /// Relies on convertData having filled Data; a cell whose text is not a key keeps its value
        /// but still gets the new font.
        /// </summary>
        public void convertFile(string inputFile, string outputfile)
        {
            convertData(inputFile,outputfile);
            // A cancellation during convertData leaves Data unfilled, so the second pass is
            // skipped.
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                return;

            int columns = 0, rows = 0, count = 0;
            string str;

            try
            {
                // Opens the input again in a new Excel instance, read-only and without updating
                // links; the changes survive only through the SaveAs to a new path below.
                App.app = new Excel.Application();
                App.workbooks = App.app.Workbooks;
                App.workbook = App.workbooks.Open(inputFile, 0, true, Type.Missing, "", "", true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 0, true);

                // Only the value is reset: count starts at zero while ProgressMax keeps the cell
                // total from convertData, so this pass also runs from 0 to 100 percent.
                App.ProgressValue = 0;

                string existTransStr = "";

                for (int worksheet_number = 1; worksheet_number <= App.workbook.Worksheets.Count; worksheet_number++)
                {
                    // Blocks while _busy is unsignalled, which can hold the conversion between
                    // sheets; the same wait is repeated per row, per cell and before saving.
                    App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        break;
                    App.workSheet = App.workbook.Worksheets[worksheet_number];
                    // Protected sheets are unprotected without a password so their cells can be
                    // written.
                    if (App.workSheet.ProtectContents == true)
                        App.workSheet.Unprotect(Type.Missing);
                    

                    usedRange = App.workSheet.UsedRange;
                    xrange = usedRange.Columns;
                    // Adding 1 lets the loops below run from 1 to Count, because Excel indexes
                    // from 1; for a used range of 3 rows and 4 columns, rows is 4 and columns is
                    // 5.
                    columns = xrange.Count + 1;
                    xrange = usedRange.Rows;
                    rows = xrange.Count + 1;

                    

                    for (int i = 1; i < rows; i++)
                    {
                        App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            break;                  

                        for (int j = 1; j < columns; j++)
                        {
                            App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                break;

                            
                                try
                                {
                                    // Indexing is relative to the used range, so when the range
                                    // starts at B3, cell [1,1] is B3.
                                    xrange = usedRange[i, j];
                                    // Value2 is the raw cell value; for an empty cell
                                    // Convert.ToString gives an empty string, and the cell is
                                    // skipped.
                                    str = Convert.ToString(xrange.Value2);

                                    if (!string.IsNullOrEmpty(str) && str != "" && str != null)
                                    {
                                        App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                            return;
                                        try
                                        {
                                            // Keys are the exact texts read in convertData, so a
                                            // cell matches only if its text is the same in both
                                            // passes.
                                            if(Data.ContainsKey(str))
                                            { 
                                                Data.TryGetValue(str, out existTransStr);
                                                xrange.Value2 = existTransStr;
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            MessageBox.Show("Error in operation. Error #15", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                        }
                                        // Applied to every non-empty cell, whether or not a
                                        // converted value was found.
                                        xrange.Font.Name = "Mangal";
                                        xrange.Font.Size = 11;
                                    }
                                }
                                catch (Exception)
                                {
                                    // An error on one cell shows a message, and the loop goes on
                                    // with the next cell.
                                    MessageBox.Show("Error in operation. Error #16", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                }

                                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    // count is increased inside the delegate, which
                                    // Dispatcher.Invoke runs on the UI thread and waits for, so it
                                    // stays in step with the cells visited.
                                    count++;
                                    App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)count / (float)App.ProgressMax) * 100); //Convert to buffer value 1 - 100 for convenince
                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + ((int)(((float)count / (float)App.ProgressMax) * 100)).ToString() + " % Completed";//Convert to buffer value, 1 - 100 for convenince
                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                                }));

                            
                        }
                    }
                }
                // A cancellation at any level ends the method here without saving, so no output
                // file is written.
                App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    return;

                // Removes an existing output so SaveAs does not meet a file of the same name;
                // File.Delete does nothing if the file is absent.
                File.Delete(outputfile);
                try
                {
                    // Saves with empty passwords and no backup copy, and adds the file to the
                    // recent list.
                    App.workbook.SaveAs(outputfile,
                     Type.Missing, "", "",
                    Type.Missing, false, Excel.XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, true, Type.Missing, Type.Missing);
                }
                catch (Exception)
                {
                    MessageBox.Show("Please check for the following:\n\n 1.You might have the output file from previous conversions already opened. Please close it and try again.\n\n 2. Please check if the output folder exists. [Error #93]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (System.Net.WebException)
            {
                // A WebException shows a message and closes the main window on the UI thread.
                MessageBox.Show("Please Check Your Internet Connection. Error #17", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    App.mn.Close();
                }));
            }
            catch (Exception)
            {
                MessageBox.Show("Error in operation. Error #18", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // Releases the COM references from the innermost outward: range, used range,
                // sheet, the workbook (closed without saving), the Workbooks collection, and
                // finally the Excel application after telling it to quit.
                releaseComObject(xrange);
                releaseComObject(usedRange);

                if (App.workSheet != null)
                {
                    Marshal.ReleaseComObject(App.workSheet);
                    App.workSheet = null;
                }
                if (App.workbook != null)
                {
                    App.workbook.Close(false, inputFile, false);
                    Marshal.ReleaseComObject(App.workbook);
                    App.workbook = null;
                }
                if (App.workbooks != null)
                {
                    App.workbooks.Close();
                    Marshal.ReleaseComObject(App.workbooks);
                    App.workbooks = null;
                }
                if(App.app != null)
                {
                    App.app.Quit();
                    Marshal.ReleaseComObject(App.app);
                    App.app = null;
                }
                // Collecting and waiting for finalizers clears any COM wrappers still held, so the
                // Excel process can end.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Parallel arrays built from the split original text and the split converted reply; entry
        /// i of one is paired with entry i of the other.
        /// </summary>
        string[] orig_data;
        string[] con_data;
        /// <summary>
        /// A cancellation returns from inside the first try, so once finally has closed Excel, the
        /// conversion step below is skipped and Data stays as it was.
        /// </summary>
        public void convertData(string inputFile,string outputfile)
        {
            int columns = 0, rows = 0, count = 0;
            string str = "";
            StringBuilder stb = new StringBuilder("");

            try
            {
                App.app = new Excel.Application();
                App.workbooks = App.app.Workbooks;
                App.workbook = App.workbooks.Open(inputFile, 0, true, Type.Missing, "", "", true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 0, true);

                App.ProgressValue = 0;
                App.ProgressMax = 0;

                for (int worksheet_number = 1; worksheet_number <= App.workbook.Worksheets.Count; worksheet_number++)
                {
                    App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        break;                  
                    App.workSheet = App.workbook.Worksheets[worksheet_number];
                    if (App.workSheet.ProtectContents == true)
                        App.workSheet.Unprotect(Type.Missing);

                    usedRange = App.workSheet.UsedRange;
                    xrange = usedRange.Columns;
                    columns = xrange.Count + 1;
                    xrange = usedRange.Rows;
                    rows = xrange.Count + 1;
                    // The progress total is the cell count of each used range, summed over all
                    // sheets; the 3-by-4 example adds 12.
                    App.ProgressMax = App.ProgressMax + ((rows - 1) * (columns - 1));

                    for (int i = 1; i < rows; i++)
                    {
                        for (int j = 1; j < columns; j++)
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                return;

                            try
                            {
                                xrange = usedRange[i, j];
                                str = Convert.ToString(xrange.Value2);

                                if (!string.IsNullOrEmpty(str) && str != "" && str != null)
                                {
                                    try
                                    {
                                        App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                            return;
                                        // Only non-empty cells are appended, each followed by the
                                        // separator, so cells "x" and "y" give "x$=$y$=$".
                                        stb.Append(str);
                                        stb.Append("$=$");
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show("Error in operation. Error #13", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("Error in operation. Error #14", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }

                            // Every visited cell is counted, empty or not, so the count matches
                            // the ProgressMax total.
                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                            {
                                count++;
                                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)count / (float)App.ProgressMax) * 100); //Convert to buffer value 1 - 100 for convenince
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Conversion Progress: " + ((int)(((float)count / (float)App.ProgressMax) * 100)).ToString() + " % Completed";//Convert to buffer value, 1 - 100 for convenince //Show Progress Percent
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                            }));

                        }
                    }
                }
            }
            catch (System.Net.WebException)
            {
                MessageBox.Show("Please Check Your Internet Connection. Error #11", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception)
            {
                MessageBox.Show("Error in operation. Error #12", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                releaseComObject(xrange);
                releaseComObject(usedRange);

                if (App.workSheet != null)
                {
                    Marshal.ReleaseComObject(App.workSheet);
                    App.workSheet = null;
                }
                if (App.workbook != null)
                {
                    App.workbook.Close(false, inputFile, false);
                    Marshal.ReleaseComObject(App.workbook);
                    App.workbook = null;
                }
                if (App.workbooks != null)
                {
                    App.workbooks.Close();
                    Marshal.ReleaseComObject(App.workbooks);
                    App.workbooks = null;
                }
                if (App.app != null)
                {
                    App.app.Quit();
                    Marshal.ReleaseComObject(App.app);
                    App.app = null;
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            try
            {
                str = stb.ToString();
                string[] splitter_str = new string[] { "$=$" };
                orig_data = str.Split(splitter_str, StringSplitOptions.None);

                // The whole text goes to the converter in one call, along with the chosen font
                // type and script code.
                str = con.SplitRequest(str, App.conversionInfo.strFontType, App.conversionInfo.strScriptCode);

                // The reply is split on the same separator; the pairing below depends on the reply
                // keeping the segments in the same order and count.
                con_data = str.Split(splitter_str,StringSplitOptions.None);

                //Convert transliteration data
                if (App.conversionInfo.conversionOption == 3)
                {
                    for (int i = 0; i < con_data.Length; i++)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            break;
                        var tmp = con_data[i];
                        // Each segment is cut at its last '%'; if there is none, at its last '0';
                        // failing that, at its last '1'. Literal "\r" sequences become carriage
                        // returns, and then everything from the last '.' is dropped, so "ab.c%d"
                        // ends as "ab".
                        if (tmp.Contains("%"))
                        {
                            tmp = tmp.Substring(0, tmp.LastIndexOf('%')).Replace("\\r", "\r");
                        }
                        else if (tmp.Contains("0"))
                        {
                            tmp = tmp.Substring(0, tmp.LastIndexOf('0')).Replace("\\r", "\r");
                        }
                        else if (tmp.Contains("1"))
                        {
                            tmp = tmp.Substring(0, tmp.LastIndexOf('1')).Replace("\\r", "\r");
                        }
                        else
                        {
                            tmp = tmp.Replace("\\r", "\r");
                        }

                        if (tmp.Contains("."))
                        {
                            tmp = tmp.Substring(0, tmp.LastIndexOf('.')).Replace("\\r", "\r");
                        }
                        con_data[i] = tmp;
                    }
                }

                // Pairs entries by index up to the shorter array; when a text appears more than
                // once, the first pairing wins and later duplicates are ignored.
                for (int i=0;i<orig_data.Length &&  i < con_data.Length;i++)
                {
                    if(!Data.ContainsKey(orig_data[i]))
                    { 
                        Data.Add(orig_data[i], con_data[i]);
                    }
                }
            }
            catch(Exception)
            {
                // A failure here shows a message and leaves Data with whatever was already added;
                // convertFile still runs its second pass.
                MessageBox.Show("Error in operation. Error #4", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public bool IsNumeric(object Expression) 
        {

            return false;
          
        }

        /// <summary>
        /// Releases the COM reference held by obj when it is not null.
        /// </summary>
        private void releaseComObject(object obj)
        {
            if (obj != null)
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
        }
    }
}
