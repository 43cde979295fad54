/*
 * Fills the empty targets of an XLIFF file with converted text. convertFile resets the progress
 * display and passes the work to ParseXliffFile, which counts the input's lines for the progress
 * maximum and loads the file as XML. It then walks the selected trans-unit elements twice in the
 * same order: the first pass joins the source text of each unit with a missing or empty target,
 * separated by "$=$", into one request for Converter.SplitRequest. The second pass writes the
 * returned pieces into those targets by position and sets their state attribute before the
 * document is saved through the shared App writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using CalroNex.Utility;

namespace CalroNex
{
    class XliffConvert
    {
        public int lineCount = 0;
        /// <summary>
        /// cnt holds the line count, then becomes the index into the converted pieces in the second
        /// pass; cnt1 counts the pieces collected in the first pass for the reading progress.
        /// </summary>
        private int cnt, cnt1;
        Converter con = new Converter();
        public XliffConvert()
        {

        }
       public void convertFile(string inputFile, string outputfile)
       {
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
            ParseXliffFile(inputFile, outputfile, to_split, DataString);
     }

        private void ParseXliffFile(string inputFile, string outputfile, string[] to_split, StringBuilder DataString)
        {
            try
           {
               if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
               {
                   return;
               }
                // The line count is read with Encoding.Default, while XElement.Load parses the
                // file from its name, so neither reader's encoding affects the parsed text.
                App.reader = new StreamReader(inputFile, Encoding.Default);
                GetLineCount();
                App.reader.Close();
                App.reader = null;
                App.reader = new StreamReader(inputFile, Encoding.Unicode);
                // A StreamWriter built without an encoding writes UTF-8 and overwrites the output;
                // doc.Save writes through it.
                App.writer = new StreamWriter(outputfile, false);
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }
                if (App.writer != null && App.reader != null)
                {
                    String request = "";
                    App.ProgressMax = cnt;
                    cnt = 0;
                    XElement doc = XElement.Load(inputFile);
                    // Element names are built with the root's default namespace, so units are
                    // found whether or not the file declares one.
                    XNamespace ns1 = doc.GetDefaultNamespace();
                    // Keeps units whose translate attribute is missing or exactly "yes"; any other
                    // value drops the unit. The query is lazy and runs again in the second pass,
                    // yielding the same units in the same order.
                    IEnumerable<XElement> filtered =
                        from e in doc.Descendants(ns1 + "trans-unit")
                        where ((string)e.Attribute("translate") ?? "yes") == "yes"
            
                        select e;
                    foreach (XElement elem in filtered)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        // A unit is sent when it has no target or its first target is empty; units
                        // with filled targets are skipped in both passes, which keeps pieces and
                        // units aligned.
                        if (elem.Elements(ns1 + "target").Any())
                        {
                            if (string.IsNullOrEmpty(elem.Element(ns1 + "target").Value))
                            {
                                cnt1++;
                                String convChars = elem.Element(ns1 + "source").Value;
                                DataString.Append(convChars + "$=$");
                            }
                        }
                        else
                        {
                            cnt1++;
                            String convChars = elem.Element(ns1 + "source").Value;
                            DataString.Append(convChars + "$=$");
                        }

                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)cnt1 / (float)App.ProgressMax) * 100);
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + (int)(((float)cnt1 / (float)App.ProgressMax) * 100) + " % Completed";
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                        }));
                    }
                    request = DataString.ToString();
                    // The converter gets an empty font type and script code; the split keeps empty
                    // pieces, so TranslatedText[i] matches the i-th collected source.
                    String[] TranslatedText = con.SplitRequest(request, "", "").Split(to_split, StringSplitOptions.None);
                    App.ObjPageObjects.ObjProgress.progressBar1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                    }));
                    cnt = 0;
                    foreach (XElement elem in filtered)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        if (elem.Elements(ns1 + "target").Any())
                        {
                            String state = (String)elem.Element(ns1 + "target").Attribute("state");
                            if (string.IsNullOrEmpty(elem.Element(ns1 + "target").Value))
                            {
                                String convChars = elem.Element(ns1 + "source").Value;
                                // Trailing '0', '1', '2' and '3' characters are trimmed before
                                // comparing. If what remains equals the source, the target becomes
                                // a single space marked needs-translation; otherwise the untrimmed
                                // converted piece becomes the target marked translated. Source
                                // "abc" with converted "abc2" trims to "abc" and counts as
                                // unconverted.
                                if (TranslatedText[cnt].TrimEnd('0', '1', '2', '3').Equals(convChars))
                                {

                                    elem.Element(ns1 + "target").Value = " ";
                                    // An existing state attribute is overwritten; otherwise one is
                                    // added.
                                    if (state != null)
                                    {
                                        elem.Element(ns1 + "target").Attribute("state").Value = "needs-translation";
                                    }
                                    else
                                    {
                                        elem.Element(ns1 + "target").Add(new XAttribute("state", "needs-translation"));
                                    }
                                }
                                else
                                {
                                    elem.Element(ns1 + "target").Value = TranslatedText[cnt];
                                    if (state != null)
                                    {
                                        elem.Element(ns1 + "target").Attribute("state").Value = "translated";
                                    }
                                    else
                                    {
                                        elem.Element(ns1 + "target").Add(new XAttribute("state", "translated"));
                                    }
                                }
                                cnt++;
                            }
                        }
                        else
                        {
                            String convChars = elem.Element(ns1 + "source").Value;
                            if (TranslatedText[cnt].TrimEnd('0', '1', '2', '3').Equals(convChars))
                            {
                                // Units with no target get a new target element in the same
                                // namespace, following the same comparison rule.
                                elem.Add(new XElement(ns1 + "target",
                                    new XAttribute("state", "needs-translation"), " "));
                            }
                            else
                            {
                                elem.Add(new XElement(ns1 + "target",
                                    new XAttribute("state", "translated"), TranslatedText[cnt]));
                            }
                            cnt++;
                        }
                    }

                    try
                    {
                        // A failed save shows a message and is not rethrown, so the progress
                        // update below still runs.
                        doc.Save(App.writer);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Please check for the following:\n\n 1.You might have the output file from previous conversions already opened. Please close it and try again.\n\n 2. Please check if the output folder exists. [Error #92]", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // cnt now equals the number of units filled, shown against the input's line
                    // count.
                    App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)cnt / (float)App.ProgressMax) * 100);
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + (int)(((float)cnt / (float)App.ProgressMax) * 100) + " % Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }));
                }
            }
            catch (System.Net.WebException)
            {
                // A network failure closes the main window and shuts the application down on the
                // UI thread; any other error shows its own message with the code.
                MessageBox.Show("Please Check Your Internet Connection. Error #5", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    App.mn.Close();
                    Application.Current.Shutdown();
                }));

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "Error #6", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
               releaseOtherResources();
            }
        }
        /// <summary>
        /// target_Filled is true only when a target child exists and the first one has text;
        /// translatehas_NO only when the translate attribute is exactly "no".
        /// </summary>
        private static void processElement(XNamespace ns, XElement elem, out bool target_Filled, out bool translatehas_NO)
        {

            target_Filled = (elem.Elements(ns + "target").Any() && (!string.IsNullOrEmpty(elem.Element(ns + "target").Value)));
            translatehas_NO = (elem.Attributes("translate").Any() && elem.Attribute("translate").Value.Equals("no"));



        }

        /// <summary>
        /// Called from ParseXliffFile's finally block, so the reader and writer are closed after
        /// cancellation and errors too.
        /// </summary>
        public void releaseOtherResources()
        {
            if(App.reader!=null)
            {
                App.reader.Close();

            }
            if(App.writer!=null)
            {
                App.writer.Close();
            }
        }
        /// <summary>
        /// Counts lines into cnt without resetting it and without checking for cancellation.
        /// </summary>
        public void GetLineCount()
        {
            while (App.reader.Peek() != -1)
            {
                cnt++;
                App.reader.ReadLine();
            }
        }
    }
}
