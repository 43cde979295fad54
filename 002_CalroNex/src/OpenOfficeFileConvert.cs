/*
 * Rewrites the text inside an OpenDocument package. The archive is unpacked into a temp folder
 * under App.OutputDir, and text is gathered from content.xml into one $=$-delimited string that is
 * passed to Converter.SplitRequest. The returned pieces are written back into the same nodes, and
 * the folder is repacked under the input's name. parse and convertFile are two entry points that
 * differ in which nodes they gather: parse takes the direct children of text:p, while convertFile
 * reaches every leaf under office:text through the recursive helpers. Each entry point runs a
 * gather pass and a write-back pass over the same nodes in the same order, sharing DataString,
 * con_data and cnt, so the write-back only lands correctly if SplitRequest returns one piece per
 * gathered segment, in order. The background worker's CancellationPending flag is polled
 * throughout, and failures inside the try blocks are shown in a message box rather than thrown to
 * the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Threading;
using System.Windows;

using Ionic.Zip;

namespace CalroNex
{
    /// <summary>
    /// Keeps its per-conversion state in instance fields, so one instance handles one conversion at
    /// a time. The gather and write-back passes of a call share the segment buffer, the result
    /// array and the cursor.
    /// </summary>
    class OpenOfficeFileConvert
    {
        /// <summary>
        /// Parsed content.xml. Each entry method loads it again, which replaces what the previous
        /// call left, and edits it in place before serializing it back.
        /// </summary>
        XmlDocument xDoc = new XmlDocument();
        Converter con = new Converter();
        DirectoryInfo dir;
        /// <summary>
        /// Gathered text segments, each followed by the $=$ delimiter; for example, two nodes
        /// "Hello" and "World" give "Hello$=$World$=$".
        /// </summary>
        private StringBuilder DataString = new StringBuilder("");
        /// <summary>
        /// Pieces returned by SplitRequest and split on $=$. Piece i is written to the i-th node
        /// the write-back pass meets, so their order must match the gather pass.
        /// </summary>
        string[] con_data = new string[] { };
        /// <summary>
        /// Position counter shared with the recursive helpers: ParseNodesToGetData advances it
        /// while gathering, and the entry methods reset it to 0 before the write-back pass reads
        /// con_data through it.
        /// </summary>
        int cnt;
        /// <summary>
        /// Node list the recursive helpers walk; the caller sets it before each call. Reassigning
        /// it during recursion does not disturb an outer loop, because foreach took its enumerator
        /// when that loop began.
        /// </summary>
        XmlNodeList xChildNodesLevel2;

        public OpenOfficeFileConvert()
        {

        }

        /// <summary>
        /// Gathers and then replaces each direct child of every text:p element whose InnerText is
        /// non-empty. Setting InnerText on an element child such as a span replaces all of its
        /// inner nodes with one text node.
        /// </summary>
        public void parse(string inputFile, string outputfile)
        {

            string[] delimiter = { "$=$" };
            App.ProgressValue = 0;
            App.ProgressMax = 0;
            // The progress controls belong to the UI thread, while this method runs under the
            // background worker whose flag is polled below. Dispatcher.Invoke runs the update on
            // the UI thread and waits for it to finish.
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
            }));

            try
            {

                // Returning here happens before anything is extracted, so this call leaves nothing
                // on disk.
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    return;
                }

                UnzipOriginalFile(inputFile);
            }
            catch (Exception)
            {
                // An unpacking failure is only reported. Execution goes on to the next block,
                // which loads content.xml from whatever the temp folder then holds and reports
                // Error #29 if that load fails.
                MessageBox.Show("Error in operation. Error #28", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }


            try
            {

                xDoc.Load(App.OutputDir + @"\ODF File Temp Folder\content.xml");
                foreach (XmlNode node in xDoc.GetElementsByTagName("text:p"))
                {

                    // A cancellation here only ends the loops. The partial data still goes through
                    // the steps below, and ZipConvertedFile, seeing the same flag, deletes the
                    // temp folder instead of packing it.
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }

                    foreach (XmlNode item in node)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        // The write-back loop tests the same condition on the same nodes, which
                        // keeps segment i tied to node i.
                        if (!String.IsNullOrEmpty(item.InnerText))
                        {
                            DataString.Append(item.InnerText + "$=$");

                        }

                    }
                }
                string allData = "";
                // The whole document's text goes through a single SplitRequest call. The result is
                // cut back on the same delimiter with StringSplitOptions.None, so empty pieces
                // keep their positions.
                allData = con.SplitRequest(DataString.ToString(), "", "");
                con_data = allData.Split(delimiter, StringSplitOptions.None);
                // Only option 3 gets the suffix handling below. For other options the pieces are
                // written back exactly as returned, without the backslash-r replacement either.
                if (App.conversionInfo.conversionOption == 3)
                {
                    for (int i = 0; i < con_data.Length; i++)
                    {

                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        // The last character picks the case. An empty piece gives "" and falls to
                        // the else branch, so Substring is never called with a length of -1.
                        string chr = con_data[i].Length == 0 ? "" : con_data[i].Substring(con_data[i].Length - 1, 1);
                        // When a piece ends in 0, 1, 6 or 8, LastIndexOf finds that final
                        // character, so the Substring drops only that one character. Each
                        // two-character sequence backslash, r then becomes a carriage return; for
                        // example, abc followed by backslash, r and 1 becomes abc followed by a
                        // CR.
                        if (chr == "0")
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('0')).Replace("\\r", "\r");
                        }
                        else if (chr == "1")
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('1')).Replace("\\r", "\r");
                        }
                        else if (chr == "6")
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('6')).Replace("\\r", "\r");
                        }
                        else if (chr == "8")
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('8')).Replace("\\r", "\r");
                        }
                        else
                            con_data[i] = con_data[i].Replace("\\r", "\r");
                    }
                }

                // Reset so the write-back pass starts at the first piece.
                cnt = 0;
                foreach (XmlNode node in xDoc.GetElementsByTagName("text:p"))
                {

                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }

                    foreach (XmlNode item in node)
                    {

                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        if (!String.IsNullOrEmpty(item.InnerText))
                        {
                            // If the result has fewer pieces than matching nodes, this index runs
                            // past the array. The exception then jumps to the Error #29 message,
                            // so content.xml is not rewritten and nothing is packed. Surplus
                            // pieces, such as an empty one after a trailing delimiter, are never
                            // read.
                            item.InnerText = con_data[cnt];
                            cnt++;

                        }

                    }
                }
                // The bar is reset through its dispatcher because it belongs to the UI thread.
                App.ObjPageObjects.ObjProgress.progressBar1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                }));

                cnt = 0;
                // OuterXml serializes the edited document, which overwrites the extracted
                // content.xml so the repack below includes the new text.
                string currentText = xDoc.OuterXml;
                File.WriteAllText(App.OutputDir + @"\ODF File Temp Folder\content.xml", currentText);
                ZipConvertedFile(inputFile);
            }
            catch (Exception)
            {
                MessageBox.Show("Error in operation. Error #29", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Walks each direct child of every office:text element and, through the recursive helpers,
        /// reaches every text node and non-empty leaf under it. Text inside spans and nested
        /// elements is therefore replaced node by node, and the markup around it is kept. Unlike
        /// parse, the suffix handling is applied whatever the conversion option.
        /// </summary>
        public void convertFile(string inputFile, string outputfile)
        {
            // Checked before any progress update or extraction, so a cancelled run returns without
            // touching the UI or the disk.
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return;
            }

            string[] delimiter = { "$=$" };

            App.ProgressValue = 0;
            App.ProgressMax = 0;
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
            }));
            try
            {

                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    return;
                }

                UnzipOriginalFile(inputFile);
            }
            catch (Exception)
            {
                MessageBox.Show("Error in operation. Error #28", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            try
            {

                // A cancellation noticed right after unpacking removes the extracted folder here,
                // because ZipConvertedFile, which would otherwise do it, is not reached.
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    if (System.IO.Directory.Exists(App.OutputDir + @"\ODF File Temp Folder"))
                    {
                        System.IO.Directory.Delete(App.OutputDir + @"\ODF File Temp Folder", true);
                    }
                    return;
                }

                xDoc.Load(App.OutputDir + @"\ODF File Temp Folder\content.xml");

                XmlNodeList childNodes = xDoc.GetElementsByTagName("#text");

                // Gather pass: for each non-empty child, ParseNodesToGetData appends the leaves
                // below it, depth first.
                foreach (XmlNode node in xDoc.GetElementsByTagName("office:text"))
                {

                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }

                    foreach (XmlNode item in node.ChildNodes)
                    {

                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        // An empty child is not sent: SplitRequest drops empty segments and the
                        // write-back loop skips it, which keeps the indices aligned.
                        if (!String.IsNullOrEmpty(item.InnerText))
                        {
                            xChildNodesLevel2 = item.ChildNodes;
                            ParseNodesToGetData();
                        }


                    }
                }
                string allData = "";
                // As in parse, all segments go through one SplitRequest call and are split back on
                // $=$, keeping empty pieces in place.
                allData = con.SplitRequest(DataString.ToString(), "", "");
                con_data = allData.Split(delimiter, StringSplitOptions.None);
                // Runs for every option: a trailing 0, 1, 6 or 8 is removed and backslash-r pairs
                // become carriage returns, so a piece "Hi8" becomes "Hi".
                for (int i = 0; i < con_data.Length; i++)
                {

                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }

                    string chr = con_data[i].Length == 0 ? "" : con_data[i].Substring(con_data[i].Length - 1, 1);
                    if (chr == "0")
                    {
                        con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('0')).Replace("\\r", "\r");
                    }
                    else if (chr == "1")
                    {
                        con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('1')).Replace("\\r", "\r");
                    }
                    else if (chr == "6")
                    {
                        con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('6')).Replace("\\r", "\r");
                    }
                    else if (chr == "8")
                    {
                        con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('8')).Replace("\\r", "\r");
                    }
                    else
                        con_data[i] = con_data[i].Replace("\\r", "\r");
                }

                // Write-back pass: it visits the same nodes in the same order, and both the helper
                // and the direct assignment advance cnt.
                cnt = 0;
                foreach (XmlNode node in xDoc.GetElementsByTagName("office:text"))
                {

                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }

                    foreach (XmlNode item in node.ChildNodes)
                    {

                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        if (!String.IsNullOrEmpty(item.InnerText))
                        {
                            // A child with nested nodes is replaced leaf by leaf so its inner
                            // markup stays. The else branch assigns the child's whole InnerText
                            // instead.
                            if (item.HasChildNodes)
                            {
                                xChildNodesLevel2 = item.ChildNodes;
                                ParseNodesToReplaceData();

                            }
                            else
                            {
                                item.InnerText = con_data[cnt];
                                cnt++;
                            }
                        }



                    }
                }
                App.ObjPageObjects.ObjProgress.progressBar1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                }));
                cnt = 0;

                string currentText = xDoc.OuterXml;
                File.WriteAllText(App.OutputDir + @"\ODF File Temp Folder\content.xml", currentText);
                ZipConvertedFile(inputFile);
            }
            catch (Exception)
            {
                MessageBox.Show("Error in operation. Error #29", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Extracts the input archive into the fixed temp folder after checking every entry's
        /// resolved path. Any exception, including the IOException below, reaches the caller's
        /// Error #28 handler.
        /// </summary>
        private void UnzipOriginalFile(string inputFile)
        {
            string extractDir = App.OutputDir + @"\ODF File Temp Folder";
            // basePath is the folder's full path with exactly one trailing separator. The prefix
            // test below therefore accepts entries inside the folder but not a sibling whose name
            // merely starts with the same text, such as "ODF File Temp Folder2".
            string basePath = Path.GetFullPath(extractDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // A folder left by an earlier run that stopped before packing is removed, so its
            // files are neither in the way of extraction nor taken for this document's.
            if (Directory.Exists(extractDir))
            {
                Directory.Delete(extractDir, true);
            }
            using (ZipFile zip = ZipFile.Read(inputFile))
            {
                // All entries are checked before ExtractAll runs, so one bad entry stops the
                // extraction with nothing written. For example, an entry named "../content.xml"
                // resolves to App.OutputDir\content.xml, which lacks the prefix and throws.
                foreach (ZipEntry entry in zip)
                {
                    string targetPath = Path.GetFullPath(Path.Combine(extractDir, entry.FileName));
                    // The comparison ignores case, as Windows paths do.
                    if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Archive entry lies outside the extraction folder: " + entry.FileName);
                    }
                }
                zip.ExtractAll(extractDir);
            }
        }

        /// <summary>
        /// Packs the temp folder into OutputDir\name.zip and then renames it to the input's name
        /// with .odt or .ods, replacing an earlier output of that name.
        /// </summary>
        private void ZipConvertedFile(string inputFile)
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                // This Delete is outside the try block, so if the folder is absent the exception
                // goes to the caller's Error #29 handler.
                dir = new DirectoryInfo(App.OutputDir + @"\ODF File Temp Folder");
                dir.Delete(true);
                return;
            }
            string fileName = "";

            try
            {
                string ext = "";
                // Any fType other than "odt" gets .ods.
                if (App.fType == "odt")
                {
                    ext = ".odt";
                }
                else
                {
                    ext = ".ods";
                }
                string outputPath;
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddDirectory(App.OutputDir + @"\ODF File Temp Folder");
                    zip.Comment = "This zip was created at " + System.DateTime.Now.ToString("G");
                    fileName = Path.GetFileName(inputFile);
                    // Replace removes every occurrence of the extension, not just the ending:
                    // "report.odt" gives "report", and "a.odt.odt" gives "a".
                    fileName = fileName.Replace(ext, "");
                    zip.Save(App.OutputDir + @"\" + fileName + ".zip");

                }

                // ChangeExtension swaps .zip for the chosen extension, so "report.zip" becomes
                // "report.odt", which is then placed back in App.OutputDir.
                outputPath = Path.ChangeExtension(fileName + ".zip", ext);
                outputPath = Path.GetFileName(outputPath);
                outputPath = App.OutputDir + @"\" + outputPath;
                // File.Move fails when the destination exists, so an older output of the same name
                // is deleted first.
                if (File.Exists(outputPath))
                {
                    File.Delete(outputPath);
                }
                // If a cancellation arrives after packing, the archive stays under its .zip name
                // and no output with the document extension is produced.
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == false)
                {
                    System.IO.File.Move(App.OutputDir + @"\" + fileName + ".zip", outputPath);
                }


            }
            catch (Exception)
            {
                MessageBox.Show("Error in operation. Error #29", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // The temp folder is removed even when packing failed, because exceptions above are
            // reported and not thrown. A cancellation caught at the top of this method removes it
            // there.
            if (System.IO.Directory.Exists(App.OutputDir + @"\ODF File Temp Folder"))
            {
                dir = new DirectoryInfo(App.OutputDir + @"\ODF File Temp Folder");
                dir.Delete(true);
            }
        }

        /// <summary>
        /// Appends the text of every non-empty leaf under xChildNodesLevel2, depth first, increasing
        /// cnt once per segment.
        /// </summary>
        private void ParseNodesToGetData()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return;
            }

            foreach (XmlNode node in xChildNodesLevel2)
            {

                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    return;
                }

                // An element with children is descended into and its own InnerText is not
                // appended, so each piece of text is sent once, from its leaf.
                if (node.HasChildNodes == true)
                {

                    xChildNodesLevel2 = node.ChildNodes;
                    ParseNodesToGetData();
                }
                else if (node.Name == "#text")
                {

                    cnt++;
                    // A text node is sent by its Value, and the replace helper writes into Value
                    // for the same node.
                    DataString.Append(node.Value + "$=$");
                }
                else if (!String.IsNullOrEmpty(node.InnerText))
                {
                    // A leaf that is not a text node adds its InnerText. An empty one, such as
                    // text:s or text:tab, is not sent, as SplitRequest drops empty segments.
                    cnt++;
                    DataString.Append(node.InnerText + "$=$");
                }
            }
        }


        /// <summary>
        /// Mirrors ParseNodesToGetData branch for branch, so it meets leaves in the same
        /// depth-first order and gives each the next piece of con_data. Text nodes are set through
        /// Value, and other non-empty leaves through InnerText.
        /// </summary>
        private void ParseNodesToReplaceData()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return;
            }
            foreach (XmlNode node in xChildNodesLevel2)
            {

                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    return;
                }

                if (node.HasChildNodes == true)
                {

                    xChildNodesLevel2 = node.ChildNodes;
                    ParseNodesToReplaceData();
                }
                else if (node.Name == "#text")
                {

                    // Running out of pieces throws IndexOutOfRangeException, which reaches the
                    // caller's Error #29 handler.
                    node.Value = con_data[cnt];
                    cnt++;
                }
                else if (!String.IsNullOrEmpty(node.InnerText))
                {
                    node.InnerText = con_data[cnt];
                    cnt++;
                }
            }
        }
    }
}
