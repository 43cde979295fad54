/*
 * Converts the text of a Word document through Word's COM automation and saves the result under a
 * new name. convertFile sets the open options, starts Word and opens the input through
 * loadWordApplication, then calls convertData. convertData walks the body text and then every
 * table cell piece by piece, joins the pieces with a "$=$" marker, sends them to
 * Converter.SplitRequest with the configured font type and script code, and pairs each original
 * piece with its converted piece in Data. convertFile then runs one whole-document replace per
 * entry, saves, and releases the Word objects held in the shared fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Word11;
using Word11.Interop;

namespace CalroNex
{
    public class WordConvert
    {
        /// <summary>
        /// Current Word range, reused by the walking loops and the replace loop; convertFile
        /// releases it at the end.
        /// </summary>
        public Range range;
        public Tables tables;
        public Table table;
        public Rows rows;
        public Row row;
        public Cells cells;
        public Cell cell;
        int current_count = 0;
        /// <summary>
        /// Original and converted pieces, paired by index after the split in convertData.
        /// </summary>
        string[] orig_words;
        string[] words;
        int SplitCount;
        /// <summary>
        /// Open options passed by reference to Documents.Open; they are Object because the COM
        /// methods take ref object arguments.
        /// </summary>
        Object filename;
        Object missing;
        Object isVisible;
        Object readOnly;
        public Word11.Interop.Application wordApp;
        public Word11.Interop.Documents documents;
        public Word11.Interop.Document doc1;
        public Word11.Interop.Document doc2;
        Converter con = new Converter();
        /// <summary>
        /// Maps each original piece to its converted text; convertFile walks it longest key first.
        /// </summary>
        Dictionary<string, string> Data = new Dictionary<string, string>();
        public WordConvert()
        {

        }

        /// <summary>
        /// Starts Word through its COM class ID and opens the file named by the filename field,
        /// using the readOnly, isVisible and missing values. convertFile assigns those fields before
        /// calling it. If opening fails, a message is shown and doc1 keeps its previous value.
        /// </summary>
        public void loadWordApplication()
        {
            try
            {
                this.wordApp = (Word11.Interop.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
                this.documents = this.wordApp.Documents;
                this.doc1 = this.documents.Open(ref filename, ref missing, ref readOnly, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref isVisible, ref missing, ref missing, ref missing, ref missing);
           }
            catch
            (Exception ex)
            {
                MessageBox.Show("Could not load Word document. Error #37", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// Needs doc1 already open, as convertFile ensures; with a null doc1 the first access
        /// throws and Error #10 is shown.
        /// </summary>
        public void convertData(Object inputFile,Object outputfile)
        {
            current_count = 0;
            StringBuilder DataString = new StringBuilder("");
            String requestString = "";
            missing = System.Reflection.Missing.Value;
            readOnly = false;
            filename = inputFile;
            isVisible = true;
            try
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }
                int charCount = doc1.Characters.Count;
                range = doc1.Content;
                // This split on space, tab and carriage return only estimates the piece count for
                // the progress bar; "a b\r" gives three parts and a maximum of 2.
                String text = range.Text;
                range = null;
                string[] wordSeparators = { " ", "\t", "\r" };
                string[] s = text.Split(wordSeparators, StringSplitOptions.None);
                SplitCount = s.Length;
                App.ProgressValue = 0;
                App.ProgressMax = SplitCount - 1;
                // ProgressValue was just set to 0, so for any positive maximum the percentage is 0
                // and the "Preparing to convert..." branch is taken.
                if ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100) > 0)
                {
                    App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {


                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100) + " % Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }));
                }
                else
                {
                    App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }));
                }
                int typeOfEnd = 0;
                int end;
                int rowCount;
                Object start = 0;
                Object end1 = 0;
                int cnt = doc1.Shapes.Count;
                int hyCnt = doc1.Hyperlinks.Count;
                // Lets the loops skip the per-range hyperlink query when the document has no
                // hyperlinks.
                bool hyperlinks = hyCnt > 0 ? true : false;
                tables = doc1.Tables;
                int numTables = tables.Count;

                // MoveEndWhile and MoveEndUntil treat this string as a set of single characters:
                // carriage return, tab, the \x01 character and space. Text between runs of them is
                // one piece.
                Object Delimiter = "\r" + "\t" + "\x01" + " ";
                // wdForward as the count lets each move run forward as far as needed instead of a
                // fixed number of characters; wdTable makes MoveEnd step by a whole table.
                Object Count = WdConstants.wdForward;
                Object moveUnit = WdUnits.wdTable;
                // Starts with an empty range at position 0, stretches its end over any leading
                // separators, then moves the start onto the end, so the range sits empty just
                // before the first piece.
                range = doc1.Range(ref start, ref end1);
                range.MoveEndWhile(ref Delimiter, ref Count);
                start = range.End;
                range.Start = (int)start;
                do
                {
                    try
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            return;
                        }

                        // The loop goes on only while this call reports that the end moved (a
                        // one-character word moves it by 1), so it stops at the end of the
                        // document. A skipped piece (by a hyperlink or an exception) is judged by
                        // the value from its own MoveEndUntil.
                        typeOfEnd = range.MoveEndUntil(ref Delimiter, ref Count);

                        // When the piece lies in a table, the range jumps past that table to the
                        // next piece, since table text is read later cell by cell. numTables drops
                        // once per skipped table, so the body walk skips at most as many tables as
                        // the document has.
                        if (numTables > 0 && range.Tables.Count > 0)
                        {
                            do
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                {
                                    break;
                                }
                                range.MoveEnd(ref moveUnit, ref missing);
                                range.MoveEndWhile(ref Delimiter, ref Count);
                                start = range.End;
                                range.Start = (int)start;
                                typeOfEnd = range.MoveEndUntil(ref Delimiter, ref Count);
                                numTables--;
                            } while (range.Tables.Count > 0 && numTables > 0);
                        }

                        // Pieces inside a hyperlink are stepped over and never collected, so they
                        // are never replaced; continue goes straight to the loop test with this
                        // piece's typeOfEnd.
                        if (hyperlinks && range.Hyperlinks.Count > 0)
                        {
                            range.MoveEndWhile(ref Delimiter, ref Count);
                            start = range.End;
                            range.Start = (int)start;
                            continue;
                        }

                        String SectionData = range.Text;

                        dynamic dynamicrange = range.Text;

                        // Each collected piece is followed by the marker; current_count drives the
                        // reading progress against the estimated maximum.
                        if (SectionData != null)
                        {
                            DataString.Append(SectionData);
                            DataString.Append("$=$");
                            current_count++;
                        }
                        // Skips the separators after the piece and moves the start onto the next
                        // piece, ready for the next MoveEndUntil.
                        range.MoveEndWhile(ref Delimiter, ref Count);

                        start = range.End;
                        range.Start = (int)start;

                        if (current_count != 0)
                        {
                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)current_count / (float)App.ProgressMax) * 100);
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + (int)(((float)current_count / (float)App.ProgressMax) * 100) + " % Completed";
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                            }));

                        }
                    }
                    catch (Exception exx)
                    {
                    }
                }
                while (typeOfEnd > 0);

                // Word collections are 1-based, hence the loops from 1 to Count inclusive; tables
                // are read in the document's table order.
                numTables = tables.Count;
                for (int t = 1; t <= numTables; t++)
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    {
                        break;
                    }
                    table = tables[t];
                    rows = table.Rows;
                    rowCount = rows.Count;
                    for (int r = 1; r <= rowCount; r++)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        try
                        {
                            row = rows[r];
                            cells = row.Cells;
                            int cellCount = cells.Count;
                            for (int c = 1; c <= cellCount; c++)
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                {
                                    break;
                                }
                                cell = cells[c];
                                // The cell's range is moved down to its start, and the same
                                // piece-by-piece loop as for the body text is then run inside the
                                // cell, up to the cell's end.
                                range = cell.Range;
                                // Keeps the cell's original end; the in-cell loop stops once the
                                // range start reaches it.
                                end = range.End;
                                range.End = range.Start;
                                range.MoveEndWhile(ref Delimiter, ref Count);
                                start = range.End;
                                range.Start = (int)start;


                                do
                                {
                                    try
                                    {
                                        // A cancel breaks only this piece loop; the cell, row and
                                        // table loops each test the flag again and stop in turn.
                                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                        {
                                            break;
                                        }
                                        typeOfEnd = range.MoveEndUntil(ref Delimiter, ref Count);

                                        if (hyperlinks && range.Hyperlinks.Count > 0)
                                        {
                                            range.MoveEndWhile(ref Delimiter, ref Count);
                                            start = range.End;
                                            range.Start = (int)start;
                                            continue;
                                        }

                                        String SectionData = range.Text;
                                        dynamic dynamicrange = range.Text;

                                        if (SectionData != null)
                                        {
                                            DataString.Append(SectionData + "$=$");
                                            current_count++;
                                        }
                                        range.MoveEndWhile(ref Delimiter, ref Count);

                                        start = range.End;
                                        range.Start = (int)start;

                                        if (current_count != 0)
                                        {
                                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                            {
                                                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)current_count / (float)App.ProgressMax) * 100);
                                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + (int)(((float)current_count / (float)App.ProgressMax) * 100) + " % Completed";
                                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                            }));
                                        }
                                    }
                                    catch (Exception exx)
                                    {

                                    }
                                }
                                while (typeOfEnd > 0 && range.Start < end);

                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }

                if (range == null)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                range = doc1.Content;

            }
            catch (System.Net.WebException)
            {
                MessageBox.Show("Please Check Your Internet Connection. Error #9", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception exx)
            {
                MessageBox.Show("Error in operation. Error #10", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            }
            finally
            {


                // The bar is set to 100% here even when reading was cancelled or failed.
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = 100;
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: 100% Completed";
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));
            }


            requestString = DataString.ToString();
            String[] to_split = { "$=$" };
            // orig_words comes from the raw request and words from the converted one, and the i-th
            // entries are paired. words must have at least as many entries as orig_words, or the
            // indexing throws out of convertData into convertFile's Error #8 handler. The trailing
            // marker leaves an empty last piece, which becomes an empty key.
            orig_words = requestString.Split(to_split, StringSplitOptions.None);
            requestString = con.SplitRequest(requestString, App.conversionInfo.strFontType, App.conversionInfo.strScriptCode);
            words = requestString.Split(to_split, StringSplitOptions.None);
            for (int i = 0; i < orig_words.Length; i++)
            {
                // A repeated piece keeps its first converted value, so each distinct piece is
                // replaced once.
                if(!Data.ContainsKey(orig_words[i]))
                Data.Add(orig_words[i], words[i]);
            }
        }

        /// <summary>
        /// Opens the input, reads and converts its pieces through convertData, then replaces every
        /// occurrence of each original piece with its converted form (whole words, case matched;
        /// longer pieces first, so a piece inside a longer one does not spoil the longer one), saves
        /// the document as outputFile and quits Word. On cancel nothing is saved.
        /// </summary>
        public void convertFile(string inputFile, string outputFile)
        {
            missing = System.Reflection.Missing.Value;
            readOnly = false;
            filename = inputFile;
            isVisible = true;
            loadWordApplication();
            try
            {
                // On a fresh instance a failed open leaves doc1 null, so nothing is converted; the
                // finally block still quits Word if it was started.
                if (doc1 == null)
                {
                    return;
                }
                convertData(inputFile, outputFile);
                // current_count now counts the dictionary entries handled.
                current_count = 0;
                Object matchCase = true;
                Object matchWholeWord = true;
                Object replaceAll = WdReplace.wdReplaceAll;
                foreach (KeyValuePair<string, string> piece in Data.OrderByDescending(p => p.Key.Length))
                {
                    // Blocks until the _busy wait handle is signaled, so while it is reset the
                    // loop waits before the next replacement.
                    App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    {
                        return;
                    }
                    current_count++;
                    // The empty key, from the text after the final marker, is skipped because
                    // there is nothing to search for.
                    if (piece.Key != "")
                    {
                        Object findText = piece.Key;
                        Object replaceWith = piece.Value;
                        // Each search starts from a new range over the whole document content.
                        range = doc1.Content;
                        range.Find.Execute(ref findText, ref matchCase, ref matchWholeWord, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref replaceWith, ref replaceAll, ref missing, ref missing, ref missing, ref missing);
                    }
                    App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        // Saving progress is entries handled over Data.Count; 10 of 40 entries
                        // shows 25%.
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)current_count / (float)Data.Count) * 100);
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + (int)(((float)current_count / (float)Data.Count) * 100) + " % Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }));
                }
                Object output = outputFile;
                // A failed save only shows a message; the finally block still closes the document
                // and quits Word.
                try
                {
                    doc1.SaveAs(ref output, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                }
                catch (Exception)
                {
                    MessageBox.Show("Please check for the following:\n\n 1.You might have the output file from previous conversions already opened. Please close it and try again.\n\n 2. Please check if the output folder exists. [Error #88]", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (System.Net.WebException)
            {
                MessageBox.Show("Please Check Your Internet Connection. Error #7", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception)
            {
                MessageBox.Show("Error in operation. Error #8", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The document is closed without saving again, so the input is left as it was.
                Object saveChanges = false;
                if (doc1 != null)
                {
                    doc1.Close(ref saveChanges, ref missing, ref missing);
                }
                if (wordApp != null)
                {
                    wordApp.Quit(ref saveChanges, ref missing, ref missing);
                }
                // References are released from the innermost object out to the Word application.
                releaseComObject(range);
                releaseComObject(doc1);
                releaseComObject(documents);
                releaseComObject(wordApp);
            }
        }
  
        /// <summary>
        /// Releases one runtime-callable-wrapper reference with Marshal.ReleaseComObject and
        /// ignores any error. Setting obj to null clears only this parameter, so the caller's field
        /// still refers to the released wrapper.
        /// </summary>
        internal void releaseComObject(Object obj)
        {
            try
            {
                if (obj != null)
                {
                    Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;
            }
        }
    }
}
